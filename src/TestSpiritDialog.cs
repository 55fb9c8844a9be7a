using UnityEngine;

public class TestSpiritDialog : DialogController {
    GameObject spirit; //The resource
	GameObject spiritInstance;
	
	public string spiritName; //In-inspector specified spirit name
	public bool invert; //Whether we are inverting or not
	
	public override bool Initialize(string name) {
		base.Initialize(name);
		
        // Move us off screen, and start sliding upwards
        MoveBy(gameObject, new Vector3(0, -100, 0));

        // Resources.Load returns null when no prefab exists at "Spirits/" plus spiritName.
        spirit = Resources.Load<GameObject> ("Spirits/"+spiritName); //Load the spirit

        return true;
    }

    public override void Terminate() {
        base.Terminate();
    }

    public override void Enter() {
        base.Enter();

        // The 100 matches the downward offset applied in Initialize.
        SlideUp(gameObject, 100, 1.0f, "EndAnimation", 0.0f);
        Entered();
    }

    public override void Exit(bool terminate) {
        base.Exit(terminate);
        Exited();
    }

    #region event handling
	
	//_Button functions called when dialog buttons pressed
	public void TestTheSpiritButton()
	{
	}
	
    #endregion
}
