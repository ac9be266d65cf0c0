/*
 * Shows and hides the in-game panel and darkens the pause sprite while it is pressed. Disable
 * resets the tint, so a hidden press does not leave it dark.
 */
using UnityEngine;

public class PanelGame : MonoBehaviour
{
    public UISprite spritePause;
	
	public void Enable()
    {
        this.gameObject.SetActive(true);
    }
    public void Disable()
    {
        this.gameObject.SetActive(false);
        spritePause.color = Color.white;
    }
    public void OnButton_Pause_Press()
    {
        spritePause.color = Color.black;
    }
    public void OnButton_Pause_Release()
    {
        spritePause.color = Color.white;
    }
}
