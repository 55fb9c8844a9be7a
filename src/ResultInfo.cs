/// <summary>
/// How a match ended for the local player, as the results screens show it: the headline token
/// (victory, defeat or draw) and whether the local player won.
/// </summary>
public class ResultInfo
{
    public const string VICTORY = "battle_results_victory_headline";
    public const string DEFEAT = "battle_results_defeat_headline";
    public const string DRAW = "battle_results_draw_headline";

    public string headlineID;
    public bool won;

    public ResultInfo(string headlineID, bool won)
    {
        this.headlineID = headlineID;
        this.won = won;
    }
}
