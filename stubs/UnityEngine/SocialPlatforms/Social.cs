// Stand-in for UnityEngine.SocialPlatforms' IAchievement: what the game reads of an achievement the
// game services stand-in reports.
namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
		string id { get; set; }
		bool completed { get; }
	}
}
