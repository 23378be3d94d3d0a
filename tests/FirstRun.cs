using UnityEngine;

/// <summary>A first run to the menu: consent, disclaimer, tutorial done, premium window closed, home.</summary>
static class FirstRun
{
    public static GameManager ToMenu(string folder)
    {
        GameScene.Start(folder);
        PlayerActions.Press("GameManager", "GDPRPlayNow");
        PlayerActions.Press("GuiManager", "ButtonSetDisclaimer", "False");
        PlayerActions.Press("GameManager", "RestoreSetTutorComplete");
        PlayerActions.Press("SubscriptionControl", "ButtonSubscriptionWindowClose");
        PlayerActions.Press("GuiManager", "ButtonHome");
        Engine.Frames(3);
        return GameScene.Get<GameManager>();
    }
}
