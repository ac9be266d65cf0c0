/*
 * Runs a death countdown panel. Enable shows the retry cost and restarts a coroutine that plays an
 * entry animation and reveals the panel contents after half a second. The coroutine then drains a
 * fill sprite from full to empty over the given duration and requests the endgame state. Disable
 * stops that coroutine before it can finish, hides the panel and plays an exit animation chosen by
 * whether a retry was taken.
 */
using UnityEngine;
using System.Collections;

public class PanelDeath : MonoBehaviour
{
    public SmoothMoves.BoneAnimation animBase;
    public GameObject panelObjects;
    public UISprite spriteTimer;
    public UILabel labelInfo;
    public UILabel labelCost;
	
	public void Enable(float duration)
    {
        labelCost.text = "x " + ScoreManager.RetryCost;
        panelObjects.SetActive(false);
        this.gameObject.SetActive(true);
        // Stops an earlier countdown, so calling Enable twice restarts the timer instead of
        // running two timers at once.
        StopAllCoroutines();
        StartCoroutine("SpriteTimer", duration);
    }

    public void OnButton_Press()
    {
        animBase.Play("SaveGlobber_Static");
    }
    public void OnButton_Release()
    {
        animBase.Play("SaveGlobber_Static_Off");
    }
	
	private IEnumerator SpriteTimer(float duration)
    {
        float timer = duration;

        TweenScale tweenInfo = TweenScale.Begin(labelInfo.gameObject, 0.25f, Vector3.one * 1.1f);
        tweenInfo.style = UITweener.Style.PingPong;

        animBase.enabled = true;
        animBase.mRenderer.enabled = true;
        animBase.Play("SaveGlobber_Entry");
        yield return new WaitForSeconds(0.5f);
        panelObjects.SetActive(true);
        while (timer > 0)
        {
            float dt = Time.deltaTime;
            timer -= dt;
            spriteTimer.fillAmount = timer / duration;

            yield return 0;
        }
        
        GameManager.Instance.AttemptChangeState(GameManager.GameState.ENDGAME);
    }

    public void Disable(bool retry)
    {
        StopAllCoroutines();
        this.gameObject.SetActive(false);
        panelObjects.SetActive(false);
		
		AudioManager.Instance.PlayUISelectAudio();
        animBase.Play(retry ? "SaveGlobber_Static_Exit" : "SaveGlobber_Exit");
    }

    public IEnumerator DisableAnim()
    {
        yield return new WaitForSeconds(0.5f);
        animBase.enabled = false;
        animBase.mRenderer.enabled = false;
    }
}
