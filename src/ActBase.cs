/// <summary>
/// What the activities' CanGetReward answers (0 claimable, 1 claimed, 2 no web time, 3 ended, 4 not started).
/// </summary>
public class ActBase
{
	public enum GetRewardRet
	{
		padding_in_bag = 0,
		geted = 1,
		not_in_bag = 2,
		time_invalid = 3,
		canot_find_holiday = 4,
	}
}
