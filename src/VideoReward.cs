/// <summary>
/// The reward a video ad pays out once watched: a fairy effect, an active skill, a shop item or
/// doubled offline gold, with the id and the description shown for it.
/// </summary>
public class VideoReward
{
    public VideoRewardType RewardType { get; private set; }
    public int Id { get; private set; }
    public string Description { get; private set; }

    public VideoReward(VideoRewardType rewardType, int id, string description)
    {
        RewardType = rewardType;
        Id = id;
        Description = description;
    }
}
