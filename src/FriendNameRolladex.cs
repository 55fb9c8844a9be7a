/*
 * Lets the player pick a first or second name from a scrolling list of panels, one list at a time.
 * Init indexes both name lists and sorts copies of them. Open builds one panel per sorted name of
 * the chosen kind and scrolls to the current pick. Update turns the scroll position into the
 * highlighted panel each frame, and Select stores that name and closes. Picks are kept as indexes
 * into the lists given to Init, not into the sorted copies, so Init must run before Open, Reset or
 * Select.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FriendNameRolladex : MonoBehaviour {
  public enum NameEditType {
    FirstName, SecondName
  }

  public GameObject RolladexNamePanelPrefab;
  public RectTransform Container;
  public ScrollRect Scroll;
  public RectTransform LeftArrow;
  public RectTransform RightArrow;
  public Action OnNameSelected;

  List<FriendNameRolladexPanel> panels;
  /// <summary>
  /// Maps each name to its position in the list passed to Init, so a chosen name can be turned back
  /// into that index; a duplicate name makes Add throw.
  /// </summary>
  Dictionary<string, int> firstNameDictionary;
  List<string> sortedFirstNames;
  Dictionary<string, int> secondNameDictionary;
  List<string> sortedSecondNames;

  NameEditType editName = NameEditType.FirstName;
  int firstName;
  int secondName;

  public void Init(List<string> firstNameList, List<string> secondNameList) {
    firstNameDictionary = new Dictionary<string, int>();
    for (int i = 0; i < firstNameList.Count; i++) {
      firstNameDictionary.Add(firstNameList[i], i);
    }

    sortedFirstNames = new List<string>();
    sortedFirstNames.AddRange(firstNameList);
    sortedFirstNames.Sort();

    secondNameDictionary = new Dictionary<string, int>();
    for (int i = 0; i < secondNameList.Count; i++) {
      secondNameDictionary.Add(secondNameList[i], i);
    }

    sortedSecondNames = new List<string>();
    sortedSecondNames.AddRange(secondNameList);
    sortedSecondNames.Sort();

    // Starts on the alphabetically first name, stored as its original index; an empty list throws
    // here.
    firstName = firstNameDictionary[sortedFirstNames[0]];
    secondName = secondNameDictionary[sortedSecondNames[0]];
  }

  // Resets to the first sorted names
  public void Reset() {
    firstName = firstNameDictionary[sortedFirstNames[0]];
    secondName = secondNameDictionary[sortedSecondNames[0]];
  }

  public void Open(NameEditType nameEdit) {
    editName = nameEdit;

    Clear();
    gameObject.SetActive(true);
    List<string> names = GetNamesList(nameEdit);

    float panelHeight = 185f;
    float panelSpace = 45f;
    float maxY = 0f;

    panels = new List<FriendNameRolladexPanel>();
    FriendNameRolladexPanel currentPanel = null;

    // Only name-to-index is stored, so the selected name is found by scanning the values for the
    // stored index.
    var firstNameKeyValue = firstNameDictionary.Where(item => item.Value == firstName);
    string firstNameSelected = firstNameKeyValue.First().Key;

    var secondNameKeyValue = secondNameDictionary.Where(item => item.Value == secondName);
    string secondNameSelected = secondNameKeyValue.First().Key;

    for (int i = 0; i < names.Count; i++) {
      // Instantiate
      GameObject obj = Instantiate(RolladexNamePanelPrefab);
      FriendNameRolladexPanel panel = obj.GetComponent<FriendNameRolladexPanel>();

      // Locations
      panel.Init(names[i]);
      panel.transform.SetParent(Container);
      panel.transform.localScale = new Vector3(1, 1, 1);
      panel.transform.localPosition = new Vector3(0, 0, 0);
      // Panels stack downward 45 units apart after a 185 offset, so panel 0 sits at y -185 and
      // panel 3 at y -320.
      panel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (-panelHeight + -panelSpace * i));

      // Automatically select
      if (nameEdit == NameEditType.FirstName && panel.GetName() == firstNameSelected) {
        currentPanel = panel;
      }

      if (nameEdit == NameEditType.SecondName && panel.GetName() == secondNameSelected) {
        currentPanel = panel;
      }

      panels.Add(panel);
      // Ends as the last panel's depth plus one panel height; 3 names give 185 + 90 + 185 = 460,
      // which sizes the container so the list can scroll.
      maxY = -panel.GetComponent<RectTransform>().anchoredPosition.y + panelHeight;
    }
    Container.sizeDelta = new Vector2(Container.sizeDelta.x, maxY);

    // Auto selection (set the scrollbar to a specific point)
    if (currentPanel != null) {
      Debug.Log(currentPanel.GetName() + " should be auto selected");
      // Vertical normalizedPosition is 1 at the top, so index 2 of 5 gives pos 0.5 and y 0.5.
      float pos = panels.IndexOf(currentPanel) / (float)(panels.Count - 1);
      Scroll.normalizedPosition = new Vector2(0, 1.0f - pos);
    }
  }

  public void Close() {
    gameObject.SetActive(false);
  }

  List<string> GetNamesList(NameEditType type) {
    if (type == NameEditType.FirstName) {
      return sortedFirstNames;
    } else {
      return sortedSecondNames;
    }
  }

  public void Update() {
    if (panels == null) { return; }

    // Inverse of the mapping in Open: with 5 panels and y 0.3, v is 0.7 and the index rounds from
    // 2.8 to 3, so the panel nearest the scroll point is highlighted.
    float v = Mathf.Max(0, Mathf.Min(1, 1.0f - Scroll.normalizedPosition.y));
    int index = (int)Mathf.Round((panels.Count - 1) * v);
    for (int i = 0; i < panels.Count; i++) {
      panels[i].SetSelected(false);
    }

    panels[index].SetSelected(true);

    // Arrows
    float width = panels[index].GetWidth();
    float newXL = width / 2.0f + 25;
    float newXR = width / 2.0f + 25;

    float newXLA = LeftArrow.anchoredPosition.x;
    float newYRA = RightArrow.anchoredPosition.x;
    // Each arrow moves 20% of its remaining distance per frame toward 25 units outside the
    // highlighted panel's half width, easing to fit names of different lengths.
    newXLA += (-newXL - newXLA) * 0.2f;
    newYRA += (newXR - newYRA) * 0.2f;

    LeftArrow.anchoredPosition = new Vector2(newXLA, 0);
    RightArrow.anchoredPosition = new Vector2(newYRA, 0);
  }

  void Clear() {
    Scroll.normalizedPosition = new Vector2(0, 1.0f);
    // The scroll is reset even on the first open, but the arrows only when earlier panels existed.
    if (panels == null) { return; }
    foreach (FriendNameRolladexPanel panel in panels) {
      DestroyImmediate(panel.gameObject);
    }

    LeftArrow.anchoredPosition = new Vector2(-100, 0);
    RightArrow.anchoredPosition = new Vector2(100, 0);
  }

  public void Select() {
    foreach (FriendNameRolladexPanel friendNameRolladexPanel in panels) {
      // The highlighted panel's name is turned back into its original index for the list being
      // edited.
      if (friendNameRolladexPanel.GetSelected()) {

        switch (editName) {
          case NameEditType.FirstName:
            firstName = firstNameDictionary[friendNameRolladexPanel.GetName()];
            break;
          case NameEditType.SecondName:
            secondName = secondNameDictionary[friendNameRolladexPanel.GetName()];
            break;
        }
      }
    }

    // Listeners run before Close and can read the new index through GetFirstName or GetSecondName.
    if (OnNameSelected != null) {
      OnNameSelected();
    }

    Close();
  }

  public int GetFirstName() {
    return firstName;
  }

  public int GetSecondName() {
    return secondName;
  }
}
