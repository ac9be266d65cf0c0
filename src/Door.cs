/*
 * Drives one door's open and close animation, its collider, an opening particle effect and which
 * of three wall renderers is shown. Enable picks the clip, turns the collider and effect on or
 * off, then calls PowerUp with the open flag as complete. Reset returns the door to closed with
 * only the light wall shown.
 */
using UnityEngine;

public class Door : MonoBehaviour {

	// PUBLIC VARS
	public ObjectManager.Direction Direction;
	public Renderer WallLight;
    public Renderer WallDark;
    public Renderer WallPower;
	public ParticleSystem openVFX;
	public SmoothMoves.BoneAnimation animBase;

	// PRIVATE VARS
	private const string ANIM_OPEN = "Opening";
	private const string ANIM_OPEN_OFF = "Dark_Opening";
	private const string ANIM_LIGHT_ON = "Dark_LightOn";
	private const string ANIM_LIGHT_OFF = "Dark_LightOff";
	private const string ANIM_CLOSE = "Closing";
	
	// FUNCTIONS
	public void Reset()
	{
		animBase.Play(ANIM_CLOSE);
		collider.enabled = false;
		WallLight.enabled = true;
		WallDark.enabled = false;
		WallPower.enabled = false;
	}

	public void Enable(bool enable, bool power)
	{
		string anim = enable ? ANIM_OPEN : ANIM_CLOSE;
		collider.enabled = enable;
		animBase.Play(anim);

		if (enable)
			openVFX.Play();
		else
			openVFX.Stop();
		
		PowerUp(power, enable);
	}

    public void Flash(bool flash)
    {
        animBase.Play(flash ? ANIM_LIGHT_ON : ANIM_LIGHT_OFF);
    }

	public void Pause(bool pause)
	{
		// Freezes the door by turning off the animation component rather than stopping a clip, so
		// the clip resumes where it left off.
		animBase.animation.enabled = !pause;
	}

    /// <summary>
    /// Exactly one wall ends up enabled: power wins, otherwise complete picks the dark wall and
    /// incomplete the light wall. For example, power=false and complete=true shows only WallDark.
    /// </summary>
    public void PowerUp(bool power, bool complete)
    {
        WallPower.enabled = power;
		WallDark.enabled = !power && complete;
		WallLight.enabled = !power && !complete;
    }
	
}
