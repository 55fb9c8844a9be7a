/*
 * Frames a group of battle history results from one tournament with a backing panel and shows the
 * tournament's name between two icons. Callers set StartIndex, then call AddResult for each result
 * placed below the panel. The number of results added gives EndIndex, and from the second result
 * on, the backing grows to reach past the newest result's bottom.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Battle history tournament panel.
/// </summary>
public class BattleHistoryTournamentPanel : MonoBehaviour
{
    // ref
    public RectTransform backing;
    public Text tournamentNameText;
    public GameObject leftIcon;
    public GameObject rightIcon;

    // inner
    float currentHeight = 0.0f;

    private int _startIndex = 0;
    private int _resultCount = 0;
    private string _tournamentName = string.Empty;
    /// <summary>
    /// Setting the name uppercases it into the label and places each icon 5 units beyond its side
    /// of the text's preferred width, 6 units down.
    /// </summary>
    public string TournametName
    {
        get { return _tournamentName; }
        set
        {
            tournamentNameText.text = value.ToUpper();
            leftIcon.transform.localPosition = new Vector3(-tournamentNameText.preferredWidth / 2 - 5, -6, 0);
            rightIcon.transform.localPosition = new Vector3(tournamentNameText.preferredWidth / 2 + 5, -6, 0);
            _tournamentName = value;
        }
    }

    // public methods
    public void Update()
    {

    }

    public int StartIndex
    {
        get
        {
            return _startIndex;
        }
        set
        {
            _startIndex = value;
        }
    }

    /// <summary>
    /// Index of the last result added: a start of 10 with 3 results gives 12; with none it is one
    /// below StartIndex.
    /// </summary>
    public int EndIndex
    {
        get
        {
            return _startIndex + _resultCount - 1;
        }
    }

    /// <summary>
    /// Height runs from the panel's top to the result's bottom plus 40: top 0 and a result at -300
    /// with height 100 give 440. The width is fixed at 1024, and with a single result the backing
    /// keeps its size.
    /// </summary>
    public void AddResult(BattleHistoryResult result, float resultY)
    {
        var topY = base.gameObject.transform.localPosition.y;
        var bottomY = resultY - result.Height;
        var height = Mathf.Abs(bottomY - topY) + 40;

        _resultCount++;

        if (_resultCount > 1)
        {
            backing.sizeDelta = new Vector2(1024, height);
        }
    }
}
