/*
 * Shows the local player's final league placement with a matching trophy. LoadData finds the
 * player's 1-based position in slot.Players by comparing BuildUserName with NetworkUserName. It
 * then shows a localized place label, spawns a trophy prefab chosen by place and plays the trophy
 * and summary cues. The spawned trophy is kept so that OnDisable can destroy it.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleLeagueFinalResults : MonoBehaviour {

    [SerializeField] private Text _finalPlace;
    private GameObject _trophy;

    public void LoadData(LeagueSlot slot) {
        // If no name matches, place stays 0. Since 0 <= 10, it asks for the "common_place_0" token
        // and gets the rusty trophy.
        int place = 0;

        string name = PlayerSaveDataManager.Instance.NetworkUserName;

        for (int i = 0; i < slot.Players.Count; i++) {

            if (slot.Players[i].Player.BuildUserName() == name) {
                place = i + 1;
                break;
            }
        }

        // Places 1 to 10 use a token per place, for example 3 gives "common_place_3". Place 12
        // gives the rank token followed by " 12".
        if (place <= 10) {
            _finalPlace.text = Translator.Instance.Token("common_place_" + place);
        } else {
            _finalPlace.text = Translator.Instance.Token("common_rank") + " " + place;
        }

        string res;

        // Places 1, 2 and 3 get gold, silver and bronze. Every other value, 0 included, gets the
        // rusty trophy and cue.
        switch (place) {
            case 1:
                res = "UI/GoldTrophy";
                AudioManager.Instance.PlayCue("Audio/Cues/Trophy_Gold");
                break;
            case 2:
                res = "UI/SilverTrophy";
                AudioManager.Instance.PlayCue("Audio/Cues/Trophy_Silver");
                break;
            case 3:
                res = "UI/BronzeTrophy";
                AudioManager.Instance.PlayCue("Audio/Cues/Trophy_Bronze");
                break;
            default:
                res = "UI/RustTrophy";
                AudioManager.Instance.PlayCue("Audio/Cues/Trophy_Rusty");
                break;
        }

        // The trophy is instantiated without a parent, so OnDisable has to destroy it explicitly
        // through this reference.
        _trophy = Instantiate(Resources.Load<GameObject>(res));
        AudioManager.Instance.PlayCue("Audio/Cues/BattleSummary");

        AudioManager.Instance.PlayCue("Audio/Cues/Trophy_Panel");
    }

    void OnDisable() {

        if(_trophy != null) {
            Destroy(_trophy);
            _trophy = null;
        }
    }
}
