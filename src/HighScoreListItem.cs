/// <summary>
/// One downloaded high score entry, as HallOfFame parses and lists it. The score is kept as the
/// server's text.
/// </summary>
public class HighScoreListItem {
	public string playerName;
	public string playerScore;
	public string playerUniqueID;
	public string countryCode;

	public HighScoreListItem(string playerName, string playerScore, string playerUniqueID, string countryCode) {
		this.playerName		= playerName;
		this.playerScore	= playerScore;
		this.playerUniqueID	= playerUniqueID;
		this.countryCode	= countryCode;
	}
}
