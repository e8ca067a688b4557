/// <summary>
/// Level indexes the menu tutorials follow (TutorialManager.LevelCompleted): the first chest is won
/// on the first level, and the bag opens once level 3 is unlocked.
/// </summary>
public class GameInterface
{
	public enum Level
	{
		kTutorial1 = 0,
		kTutorial2 = 2
	}
}
