/*
 * Fades in a save-weapon button, with or without a message, when the race weapon index in
 * GameManager differs from the saved one. It also runs the save window, which either spends coins
 * or sends the player to the golden shop. showtype records whether nothing, button and message, or
 * the button alone is shown, and Show and Hide consult it so repeated calls do not restart a fade.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RaceSaveKnifeControl : MonoBehaviour
{
    [SerializeField] GameObject saveWindow;
    [SerializeField] GameObject saveButton;
    [SerializeField] GameObject getButton;
    [SerializeField] Text costText;
    [SerializeField] CanvasGroup buttonGroup;
    [SerializeField] CanvasGroup messageGroup;
    [SerializeField] AnimationCurve curve;
    GuiManager guiManager;
    GameManager gameManager;

    float curveLenght;

    [Flags]
    enum ShowType { Hide = 0, AllShow, OnlyButton }
    ShowType showtype;

    void Awake()
    {
        guiManager = ServiceProvider.GuiManager;
        gameManager = ServiceProvider.GameManager;
        // The fades last as long as the curve, taken from the time of its last key.
        curveLenght = curve.keys[curve.length - 1].time;
    }

    void OnEnable()
    {
        buttonGroup.alpha = 0;
        messageGroup.alpha = 0;
        buttonGroup.interactable = false;
        showtype = ShowType.Hide;

        // Weapon index 1 or 2 shows button and message; 3 or above shows only the button; 0 or an
        // already saved index leaves everything hidden.
        if (gameManager.RaceWeaponIndex > 0 && gameManager.RaceWeaponIndex < 3 && gameManager.playerDataU2.raceWeaponSaveIndex != gameManager.RaceWeaponIndex)
        {
            Show();
            // Set right after starting the fade so a repeated Show during the fade-in is ignored.
            showtype = ShowType.AllShow;
        }
        else if (gameManager.RaceWeaponIndex > 0 && gameManager.playerDataU2.raceWeaponSaveIndex != gameManager.RaceWeaponIndex)
        {
            Show(false);
            showtype = ShowType.OnlyButton;
        }

    }

    public void SetSaveWindow()
    {
        if (saveWindow.activeSelf)
            return;

        SoundManager.Play("guiTap");
        int cost = gameManager.GetRaceWeaponSaveCost();
        costText.text = string.Format("{0}", cost);
        // With enough coins the save button is offered, otherwise the button leading to the shop.
        var canSave = gameManager.Coins >= cost;
        saveButton.SetActive(canSave);
        getButton.SetActive(!canSave);
        guiManager.FadeScreen(true);
        saveWindow.SetActive(true);
    }

    public void SetGetWindow()
    {
        ButtonClose();
        guiManager.ButtonGoldenShop();
    }

    public void ButtonClose()
    {
        SoundManager.Play("guiTap");
        guiManager.FadeScreen(false);
        saveWindow.GetComponent<Animator>().SetTrigger("exit");
    }

    public void ButtonConfirmSave()
    {
        ButtonClose();
        gameManager.SaveRaceWeaponIndex();
    }

    public void Show(bool withMessage = true)
    {
        // Returns when the requested state is already set, or is already being faded in from
        // OnEnable.
        if (showtype == ShowType.AllShow && withMessage || showtype == ShowType.OnlyButton && !withMessage)
            return;

        StartCoroutine(ShowGroup(withMessage));
    }

    public void Hide(bool full = true)
    {
        if (showtype == ShowType.Hide && full || showtype == ShowType.OnlyButton && !full)
            return;

        // A partial hide while nothing is shown brings in the button alone instead.
        if (!full && showtype == ShowType.Hide)
        {
            Show(false);
            return;
        }

        StartCoroutine(HideGroup(full));
    }

    IEnumerator ShowGroup(bool withMessage)
    {
        float startTime = Time.time;
        while (Time.time - startTime <= curveLenght)
        {
            yield return null;
            var alpha = Mathf.Lerp(0, 1, curve.Evaluate(Time.time - startTime));
            buttonGroup.alpha = alpha;
            if (withMessage)
                messageGroup.alpha = alpha;
        }
        buttonGroup.interactable = true;
        showtype = withMessage ? ShowType.AllShow : ShowType.OnlyButton;

    }

    IEnumerator HideGroup(bool full)
    {
        float startTime = Time.time;
        // The message fades from its current alpha, so a half-shown message does not jump to full
        // first.
        var startMessageAlpha = messageGroup.alpha;
        while (Time.time - startTime <= curveLenght)
        {
            yield return null;
            messageGroup.alpha = Mathf.Lerp(startMessageAlpha, 0, curve.Evaluate(Time.time - startTime));
            if (full)
            {
                buttonGroup.alpha = Mathf.Lerp(1, 0, curve.Evaluate(Time.time - startTime));
            }
        }
        // Final values are set after the loop because the last frame may not evaluate the curve
        // exactly at its end.
        if (full)
        {
            buttonGroup.alpha = 0;
            buttonGroup.interactable = false;
        }
        messageGroup.alpha = 0;
        showtype = full ? ShowType.Hide : ShowType.OnlyButton;
    }
}
