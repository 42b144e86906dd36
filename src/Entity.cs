/*
 * Describes a seated figure and animates it. After a bump, the head eases back to its normal size
 * through a per-frame lerp, and the internal mood likewise eases toward the personality mood. The
 * torso is tinted once from the personality mood.
 */
using UnityEngine;

public class Entity : MonoBehaviour
{
	public Seat seat;
	public Transform head;
	public Renderer rendTorso;
	public new string name;
	public string description;
	public Sprite sprite;

	public float      personalityMood;
	/// <summary>
	/// Rounds away from zero, so 0.2 shows as 1 and -0.2 as -1, while exactly 0 stays 0.
	/// </summary>
	public int        effectiveMood { get { return (_realMood < 0 ? Mathf.FloorToInt(_realMood) : Mathf.CeilToInt(_realMood)); } }
	private float     _realMood;

	public float      realHeadSize = 0.3354831f;
	float _headSize;

	public void LoadInfo()
	{
		if (Game.instance.ui.tutorial == null)
		{
			string info = description + "\n\nMOOD: " + effectiveMood.ToString("+0;-#;+0");
			Game.instance.ui.Info(name, info, sprite);
		}
	}

	public void HeadBump()
	{
		_headSize = realHeadSize * 1.2f;
	}

	// Use this for initialization
	void Start ()
	{
		_headSize = realHeadSize;
		_realMood = personalityMood;
		rendTorso.material.color = Color.HSVToRGB(personalityMood < 0 ? 0f : 0.66f, Mathf.Clamp01(Mathf.Abs(personalityMood) / 4), 0.75f);
	}

	void Update()
	{
		head.transform.localScale = Vector3.one * _headSize;
		_headSize    = Mathf.Lerp(_headSize, realHeadSize, Time.deltaTime);
		_realMood    = Mathf.Lerp(_realMood, personalityMood, Time.deltaTime);
	}
}
