/// <summary>
/// One editor stage entry: its id, creator name and difficulty count.
/// </summary>
public class StageList
{
	public int stageId;
	public string creator;
	public int hard = 0;
}
