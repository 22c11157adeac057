/// <summary>
/// Type number of a season rank reward, the first half of a "type_value" pair such as "2_105".
/// </summary>
public enum eRankRewardType
{
    NewRole = 1,
    NewSkin = 2,
}
