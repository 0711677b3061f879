using UnityEngine;
using System.Collections.Generic;

public class StorePanel : MonoBehaviour {
  public GameObject backButton;
  private SimpleButton backButtonScript;
  public GameObject tier1Button;
  private SimpleButton tier1ButtonScript;
  public GameObject tier2Button;
  private SimpleButton tier2ButtonScript;
  public GameObject tier3Button;
  private SimpleButton tier3ButtonScript;
  public GameObject greyButton1;
  public GameObject greyButton2;
  public GameObject greyButton3;
  public TextComponent textPrice1;
  public TextComponent textPrice2;
  public TextComponent textPrice3;
  public TextComponent textQuantity1;
  public TextComponent textQuantity2;
  public TextComponent textQuantity3;
  private Vector3 tier1TextPos;
  private Vector3 tier2TextPos;
  private Vector3 tier3TextPos;

  public static Dictionary<string, int> tierQuantities = new Dictionary<string, int>();
  public static Dictionary<string, string> tierPrices = new Dictionary<string, string>();

  void Start () {
    GameController.instance.darkBackground.gameObject.SetActive(true);
    backButtonScript = backButton.GetComponent<SimpleButton>();
    tier1ButtonScript = tier1Button.GetComponent<SimpleButton>();
    tier2ButtonScript = tier2Button.GetComponent<SimpleButton>();
    tier3ButtonScript = tier3Button.GetComponent<SimpleButton>();

    tier1TextPos = textPrice1.transform.localPosition;
    tier2TextPos = textPrice2.transform.localPosition;
    tier3TextPos = textPrice3.transform.localPosition;

    tierQuantities.Clear();
    tierQuantities.Add("com.ralnozo.platformpanic.buycoins1", 250);
    tierQuantities.Add("com.ralnozo.platformpanic.buycoins2", 1000);
    tierQuantities.Add("com.ralnozo.platformpanic.buycoins3", 5000);

    if (tierPrices.ContainsKey("com.ralnozo.platformpanic.buycoins1")) {
      textPrice1.setStringValue(tierPrices["com.ralnozo.platformpanic.buycoins1"]);
    }
    else {
      // Grey out IAP items if no price data
      greyButton1.SetActive(true);
      greyButton2.SetActive(true);
      greyButton3.SetActive(true);

      tier1ButtonScript.setClickable(false);
      tier2ButtonScript.setClickable(false);
      tier3ButtonScript.setClickable(false);
    }
    if (tierPrices.ContainsKey("com.ralnozo.platformpanic.buycoins2")) {
      textPrice2.setStringValue(tierPrices["com.ralnozo.platformpanic.buycoins2"]);
    }
    if (tierPrices.ContainsKey("com.ralnozo.platformpanic.buycoins3")) {
      textPrice3.setStringValue(tierPrices["com.ralnozo.platformpanic.buycoins3"]);
    }

    if (textPrice1.getTotalSize() > 0.8f * GameController.pixelsPerUnit) {
      textPrice1.setFitScale(0.8f * GameController.pixelsPerUnit / textPrice1.getTotalSize());
    }
    if (textPrice2.getTotalSize() > 0.8f * GameController.pixelsPerUnit) {
      textPrice2.setFitScale(0.8f * GameController.pixelsPerUnit / textPrice2.getTotalSize());
    }
    if (textPrice3.getTotalSize() > 0.8f * GameController.pixelsPerUnit) {
      textPrice3.setFitScale(0.8f * GameController.pixelsPerUnit / textPrice3.getTotalSize());
    }

    textQuantity1.setStringValue(tierQuantities["com.ralnozo.platformpanic.buycoins1"].ToString());
    textQuantity2.setStringValue(tierQuantities["com.ralnozo.platformpanic.buycoins2"].ToString());
    textQuantity3.setStringValue(tierQuantities["com.ralnozo.platformpanic.buycoins3"].ToString());

    GameServices.TrackScreenView("Shop");
  }

  void Update () {
    if (backButtonScript.isPressed()) {
      GameController.instance.popup.switchPanel(GameController.instance.popup.getBackButtonPanelId());
    }

    // Slight downward movement of text when parent button is down
    textPrice1.transform.localPosition = tier1TextPos;
    if (tier1ButtonScript.isDown()) {
      textPrice1.transform.localPosition = tier1TextPos + new Vector3(0.0f, -4.0f/GameController.pixelsPerUnit, 0.0f);
    }
    textPrice2.transform.localPosition = tier2TextPos;
    if (tier2ButtonScript.isDown()) {
      textPrice2.transform.localPosition = tier2TextPos + new Vector3(0.0f, -4.0f/GameController.pixelsPerUnit, 0.0f);
    }
    textPrice3.transform.localPosition = tier3TextPos;
    if (tier3ButtonScript.isDown()) {
      textPrice3.transform.localPosition = tier3TextPos + new Vector3(0.0f, -4.0f/GameController.pixelsPerUnit, 0.0f);
    }

    if (tier1ButtonScript.isPressed()) {
      GameServices.PurchaseConsumableInApp("com.ralnozo.platformpanic.buycoins1");
    }
    if (tier2ButtonScript.isPressed()) {
      GameServices.PurchaseConsumableInApp("com.ralnozo.platformpanic.buycoins2");
    }
    if (tier3ButtonScript.isPressed()) {
      GameServices.PurchaseConsumableInApp("com.ralnozo.platformpanic.buycoins3");
    }
  }
}
