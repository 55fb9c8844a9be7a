/*
 * Drives the remote-control top through the intro, connect, blade select and RC battle screens.
 * Bluetooth writes are collected in BluetoothLEHardwareInterface.Writes, so the tests can compare
 * the exact 20-byte commands sent. Scan clears that list and starts a scan, and StartBattle builds
 * on it to confirm the connection, pick a blade and count down into the battle. The tests cover a
 * full battle, the top dropping the link, rejecting a new top, closing the screen during a scan,
 * and a remembered top reconnecting in a second run on the same data path.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class RCBladeTests
    {
        /// <summary>From the intro's remote-blade button to the scan for the top.</summary>
        static RCConnectDialog Scan(GameRun game)
        {
            // Writes is cleared first so that the Last and Skip checks in the tests only see
            // commands sent from this scan onward.
            BluetoothLEHardwareInterface.Writes.Clear();
            game.Dialog<IntroDialog>("Intro").OnRC();
            Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.RC_CONNECT));
            RCConnectDialog connect = game.Dialog<RCConnectDialog>("RCConnectDialog");
            game.Frames(15);
            connect.BeginScan();
            return connect;
        }

        /// <summary>From the intro: connect the top, choose a blade, count down to the battle.</summary>
        static RCDialog StartBattle(GameRun game)
        {
            RCConnectDialog connect = Scan(game);
            Assert.True(game.RunUntil(() => connect.ConfirmConnection.activeSelf));
            // The controller must hold the found peripheral's address before the player confirms.
            Assert.Equal(BluetoothLEHardwareInterface.PeripheralAddress, RCBladeController.Instance.DeviceId);
            connect.OnConnectConfirm();
            Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.RC_SELECT));
            // Confirming stores the device as known, which is what lets a later run skip the
            // confirmation.
            Assert.True(PlayerSaveDataManager.Instance.IsDeviceKnown(BluetoothLEHardwareInterface.PeripheralAddress));
            game.Frames(30);
            game.Dialog<BladeSelectDialog>("BladeSelectDialog").OnSelectBlade();
            Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.RC));
            RCDialog rc = game.Dialog<RCDialog>("RCDialog");
            rc.BeginCountdown();
            Assert.True(game.RunUntil(() => rc.BattleUI.activeSelf, 600));
            game.Frames(30);
            return rc;
        }

        [Fact]
        public void ThePlayerConnectsTheRemoteBladeSelectsABladeAndBattlesWithIt()
        {
            using (GameRun game = new GameRun())
            {
                RCDialog rc = StartBattle(game);
                rc.SwipeRight();
                // Command 0xE1: the left motor on at 12% (5 of 40 against the spin), the red LED on.
                byte[] swipe = new byte[20];
                swipe[0] = 0xE1; swipe[1] = 0x48; swipe[3] = 12; swipe[6] = 0x10;
                // Last must be the swipe's own write, so nothing may be written between the swipe
                // and this check.
                Assert.Equal(swipe, BluetoothLEHardwareInterface.Writes.Last().Data);
                // The spirit attack writes its steps and the stop, then gives the controls back.
                byte[] stop = new byte[20];
                stop[0] = 0xE1;
                // The write count is taken first so that the check below looks only at what the
                // spirit attack sent.
                int written = BluetoothLEHardwareInterface.Writes.Count;
                rc.OnSpiritClick();
                // The panel showing again and the attack headline hidden show that the controls
                // were given back.
                Assert.True(game.RunUntil(() => rc.PanelRect.gameObject.activeSelf, 300));
                Assert.False(rc.AvatarAttackHeadline.activeSelf);
                Assert.Contains(BluetoothLEHardwareInterface.Writes.Skip(written), w => w.Data.SequenceEqual(stop));
                Assert.True(game.RunUntil(() => rc.GameOverUI.activeSelf, 1200));
                // The 30 s battle ends by stopping the motors and LEDs.
                Assert.Equal(stop, BluetoothLEHardwareInterface.Writes.Last().Data);
            }
        }
    
        [Fact]
        public void TheTopSwitchingOffMidBattleBringsThePlayerBackToTheIntroWithTheMessage()
        {
            using (GameRun game = new GameRun())
            {
                // The returned dialog is not needed; the test acts on the Bluetooth interface
                // directly.
                StartBattle(game);
                // The top drops the link by itself.
                BluetoothLEHardwareInterface.DisconnectPeripheral(BluetoothLEHardwareInterface.PeripheralAddress, null);
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.INTRO, 300));
                game.Frames(2);
                IntroDialog intro = game.Dialog<IntroDialog>("Intro");
                // The intro shows the feedback panel, headed with the translated
                // rc_disconnected_header token.
                Assert.True(intro.RCFeedback.activeSelf);
                Assert.Equal(Translator.Instance.Token("rc_disconnected_header"), intro.RCFeedbackHeader.text);
            }
        }

        [Fact]
        public void ANewTopBlinksItsRedLedAndARejectedOneIsDroppedAndNotRemembered()
        {
            using (GameRun game = new GameRun())
            {
                RCConnectDialog connect = Scan(game);
                Assert.True(game.RunUntil(() => connect.ConfirmConnection.activeSelf));
                // Seventy frames give the blink command time to be sent after the confirmation
                // panel appears.
                game.Frames(70);
                // Red LED blinking 200 ms on, 100 ms off: flag bit 3, blink bit 5, times big-endian.
                byte[] blink = new byte[20];
                blink[0] = 0xE1; blink[1] = 0x08; blink[6] = 0x20; blink[8] = 200; blink[10] = 100;
                Assert.Equal(blink, BluetoothLEHardwareInterface.Writes.Last().Data);
                connect.OnConnectReject();
                // Rejecting shows the turn-off-others hint, returns the controller to Disconnected
                // and stores no device, so a later scan would ask again.
                Assert.True(connect.TurnOffOthers.activeSelf);
                Assert.Equal(RCBladeController.State.Disconnected, RCBladeController.Instance.CurrentState);
                Assert.False(PlayerSaveDataManager.Instance.HasKnownDevice());
            }
        }

        [Fact]
        public void ClosingTheScreenAsATopIsFoundConnectsNothing()
        {
            using (GameRun game = new GameRun())
            {
                RCConnectDialog connect = Scan(game);
                // The test waits only for a DeviceId, not for the confirmation panel, so the
                // screen is closed as soon as a top is seen.
                Assert.True(game.RunUntil(() => RCBladeController.Instance.DeviceId != null));
                connect.OnClose();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.INTRO));
                game.Frames(60);
                // Closing leaves the controller in None, whereas rejecting leaves it in
                // Disconnected.
                Assert.Equal(RCBladeController.State.None, RCBladeController.Instance.CurrentState);
            }
        }

        [Fact]
        public void ARememberedTopConnectsWithoutAskingAgain()
        {
            string dataPath;
            using (GameRun game = new GameRun())
            {
                // The data path is kept so that the second run reads what the first run saved.
                dataPath = game.DataPath;
                RCConnectDialog connect = Scan(game);
                Assert.True(game.RunUntil(() => connect.ConfirmConnection.activeSelf));
                connect.OnConnectConfirm();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.RC_SELECT));
            }
            using (GameRun game = new GameRun(dataPath))
            {
                RCConnectDialog connect = Scan(game);
                // With the same data path the scan moves on to RC_SELECT by itself, and the
                // confirmation panel never shows.
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.RC_SELECT));
                Assert.False(connect.ConfirmConnection.activeSelf);
            }
        }
    }
}
