/*
 * Switches the single-player scene between three stadium and fog pairs chosen by an environment ID
 * string. Init fills the stadium and fog lists, and ChangeEnvironment turns them all off before
 * enabling the matching pair.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SinglePlayerEnvironment : MonoBehaviour {
  [SerializeField]
  private GameObject stadiumContainer;

  [SerializeField]
  private GameObject orangeStadium;

  [SerializeField]
  private GameObject digitalStadium;

  [SerializeField]
  private GameObject blueStadium;

  [SerializeField]
  private GameObject fogOrangeStaduim;

  [SerializeField]
  private GameObject fogDigitalStadium;

  [SerializeField]
  private GameObject fogBlueStadium;

  private List<GameObject> stadiums;

  private List<GameObject> fogs;

  private string _currEnvironment = String.Empty;



  /// <summary>
  /// Init must run before ChangeEnvironment, which loops over the lists built here.
  /// </summary>
  public void Init() {
    stadiums = new List<GameObject>();
    stadiums.Add(orangeStadium);
    stadiums.Add(digitalStadium);
    stadiums.Add(blueStadium);

    fogs = new List<GameObject>();
    fogs.Add(fogOrangeStaduim);
    fogs.Add(fogDigitalStadium);
    fogs.Add(fogBlueStadium);
  }

  public void ChangeEnvironment(string environmentID) {
    // An ID equal to the stored _currEnvironment returns without touching any object.
    if(environmentID == _currEnvironment)
      return;

    // The container stays inactive while children are toggled and is re-enabled at the end. An ID
    // matching no case leaves every stadium and fog off but the container on.
    stadiumContainer.SetActive(false);
    foreach(GameObject f in fogs)
      f.SetActive(false);

    foreach(GameObject s in stadiums)
      s.SetActive(false);

    switch(environmentID) {
      case "Environment_Digital":
        digitalStadium.SetActive(true);
        fogDigitalStadium.SetActive(true);
        break;
      case "Environment_Orange":
        orangeStadium.SetActive(true);
        fogOrangeStaduim.SetActive(true);
        break;
      case "Environment_Blue":
        blueStadium.SetActive(true);
        fogBlueStadium.SetActive(true);
        break;
    }

    stadiumContainer.SetActive(true);
  }
}
