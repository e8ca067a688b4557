// The game scene's challenge part: WdwChallenge (menu.wdwChallenge) with its server button and activity indicator.
using UnityEngine;

public partial class GameScene
{
	partial void BuildChallenge()
	{
		menu.wdwChallenge = Ui("WdwChallenge", mainMenus, active: false);
		WdwChallenge challenge = Add<WdwChallenge>(menu.wdwChallenge);
		challenge.gActivityIndicator = Image("ActivityIndicator", menu.wdwChallenge.transform, 0, -100).gameObject;
		challenge.gActivityIndicator.SetActive(false);
		Button("BtnDebugServer", menu.wdwChallenge.transform, challenge.BtnDebugServer);
	}
}
