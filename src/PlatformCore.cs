/// <summary>
/// This class is the core of your game, is the basic services your game will need.
/// 
/// If you need more services just add it in the Initialize/Update/Shutdown function.
/// </summary>
public static class PlatformCore {
	#region Global
	/// <summary>
	/// Initializes the core.
	/// </summary>
	public static bool InitializeCore() {
        // Services start in this fixed order, job queue first and notifications last.
        JobQueue.Instance.Initialize();
        SaveLoadManager.Instance.Initialize();
        VFXEffectManager.Instance.Initialize();
        AudioManager.Instance.Initialize();
        SpineAnimManager.Instance.Initialize();
        DialogManager.Instance.Initialize();
        InputManager.Instance.Initialize();
        NotificationManager.Instance.Initialize();

        return true;
	}

	/// <summary>
	/// Updates the core.
	/// </summary>
	public static void UpdateCore( float dTime ) {
        // Only these five services get a per-frame tick; dialogs, animation and notifications are
        // not updated here.
        JobQueue.Instance.Update(dTime);
        SaveLoadManager.Instance.Update(dTime);
        VFXEffectManager.Instance.Update(dTime);
        AudioManager.Instance.Update(dTime);
        InputManager.Instance.Update(dTime);
	}

	/// <summary>
	/// Shutdowns the core.
	/// </summary>
	public static void ShutdownCore() {
        // Only effects and the job queue are shut down, effects first.
        VFXEffectManager.Instance.Shutdown();
        JobQueue.Instance.Shutdown();
	}
	#endregion Global
}
