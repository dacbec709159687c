/// <summary>
/// One row of a ranking.php / ranking_single.php reply (RankingData.ranking).
/// </summary>
public class UserRanking {
	public int Id { get; set; }
	public string Name { get; set; }
	public string Image { get; set; }
	public int Level { get; set; }
	public int Result { get; set; }
	public int RankingPosition { get; set; }
}
