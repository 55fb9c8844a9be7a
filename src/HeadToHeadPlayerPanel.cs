/*
 * Drives one player's side of a head-to-head screen: a name line, profile icon, spirit thumbnail
 * and a 3D blade built from three parts. SetPlayerDetails stores the spirit ID and marks the panel
 * active. Open then uses that flag to decide whether the thumbnail shows that spirit or an empty
 * one. BuildBlade spawns the parts and parents them under the rotation holder, and Close destroys
 * them. Setting Active to false dims the panel to half alpha and hides its content.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HeadToHeadPlayerPanel : MonoBehaviour {
    public SpiritThumbsController SpiritThumb;

    public ProfileIconController Icon;

    public GameObject ContentContainer;
    public Text UserNameText;
    public Text BladeNameText;

    public GameObject BladeTiltHolder;
    public GameObject BladeRotationHolder;

    private List<GameObject> bladeParts;

    private string spiritID = string.Empty;

    private bool _active;

    public void SetPlayerDetails(ProfileInfo profile, string bladeName, string spiritID, int bladeLevel)
    {
        this.spiritID = spiritID;
        
        UserNameText.text = profile.GetReadableName(true);
        // For example, a blade named "storm" at level 3 reads "STORM • LEVEL 3".
        BladeNameText.text = bladeName.ToUpper() + " • LEVEL " + bladeLevel.ToString();

        Icon.Init(profile.Icon, profile.IconColor, BeymasterManager.Instance.GetLevel(profile.BeymasterPoints));

       _active = true;
    }

    public void BuildBlade(BladePartId layerID, BladePartId diskID, BladePartId driverID)
    {
        // Both holders are hidden and their rotations zeroed while the parts are attached and
        // positioned. They are shown again at the end, so the rebuilt blade starts unrotated.
        BladeTiltHolder.SetActive(false);
        BladeRotationHolder.SetActive(false);

        BladeTiltHolder.transform.localRotation = Quaternion.Euler(Vector3.zero);
        BladeRotationHolder.transform.localRotation = Quaternion.Euler(Vector3.zero);

        //Spawn the blades
        GameObject topBladeObj = BladeManager.Instance.GetBladeTopObj(layerID);
        GameObject middleBladeObj = BladeManager.Instance.GetBladeMiddleObj(diskID);
        GameObject bottomBladeObj = BladeManager.Instance.GetBladeBottomObj(driverID);

        topBladeObj.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
        middleBladeObj.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
        bottomBladeObj.transform.localEulerAngles = new Vector3(0f, 180f, 0f);

        bladeParts = new List<GameObject>();
        bladeParts.Add(topBladeObj);
        bladeParts.Add(middleBladeObj);
        bladeParts.Add(bottomBladeObj);

        foreach (GameObject go in bladeParts)
        {
            // Each part takes this panel's layer and gets unit scale after reparenting; the
            // holder's own scale is applied afterwards.
            Utility.SetLayer(go.transform, gameObject.layer);
            go.transform.SetParent(BladeRotationHolder.transform);
            go.transform.localScale = Vector3.one;
        }

        //Rebuild based on offset
        Vector3 topPos = Vector3.zero;
        Vector3 middlePos = Vector3.zero;
        Vector3 bottomPos = Vector3.zero;

        // Fills the three positions from the three part transforms; the results are then written
        // back as local positions under the rotation holder.
        ModelComponent.GetPositions(topBladeObj.transform, middleBladeObj.transform, bottomBladeObj.transform, ref topPos, ref middlePos, ref bottomPos);

        topBladeObj.transform.localPosition = topPos;
        middleBladeObj.transform.localPosition = middlePos;
        bottomBladeObj.transform.localPosition = bottomPos;

        BladeRotationHolder.transform.localScale = new Vector3(650,650,650);

        BladeTiltHolder.SetActive(true);
        BladeRotationHolder.SetActive(true);
    }

    public void Open()
    {
        gameObject.SetActive(true);

        SpiritThumb.Close();

        if(_active)
        {
            SpiritThumb.Init(spiritID);
        }
        else
        {
            SpiritThumb.Init(string.Empty);
        }

        SpiritThumb.Open(false);
    }

    public void Close()
    {
        gameObject.SetActive(false);

        SpiritThumb.Close();

        if (bladeParts != null)
        {
            foreach (GameObject go in bladeParts)
            {
                // Parts are detached before Destroy, and the list is nulled so a second Close
                // skips this loop.
                go.transform.SetParent(null);
                Destroy(go);
            }

            bladeParts = null;
        }
    }

    public bool Active{
        get{
            return _active;
        }
        set{
            if (value){
                GetComponent<CanvasGroup>().alpha = 1f;
            }else{
                GetComponent<CanvasGroup>().alpha = 0.5f;
            }

            ContentContainer.SetActive(value);

            _active = value;
        }
    }
}
