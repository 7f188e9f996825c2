/*
 * Disables the main menu's back handler while this popup is enabled, restoring it when disabled.
 */
using UnityEngine;

public class RALVENIXPopup : MonoBehaviour
{
  public ClickButtonOnBack mainMenuBackHandler;

  private void OnEnable()
  {
    mainMenuBackHandler.enabled = false;
  }

  void OnDisable()
  {
    mainMenuBackHandler.enabled = true;
  }
}
