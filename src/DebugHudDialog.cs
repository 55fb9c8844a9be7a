/*
 * Debug overlay dialog that, every frame, writes the device's network IP address from the
 * connection manager into the text field named as an FPS counter.
 */
using UnityEngine;

public class DebugHudDialog : DialogController
{
	public UnityEngine.UI.Text FPSCounter;

	public DebugHudDialog() { }

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();
		Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		Exited();
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;
		FPSCounter.text = NetworkConnectionManager.Instance.GetIPAddress();
	}
}
