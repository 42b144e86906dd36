using UnityEngine;

public class CharBaby : CharBase
{
	public AudioClip sndCry;
	int beatInCycle;

	void Cry()
	{
		if (!ent.seat)
			return;
		
		ent.HeadBump();
		// Starts a ripple of ttl 5 from this seat; the returned state is changed here before the
		// grid next advances it.
		AutomataState ripple = ent.seat.grid.AddRipple(ent.seat.x, ent.seat.z, 5, this);
		ripple.instigatorSound = sndCry;
		
		Game.instance.ui.Play(sndCry);
	}

	public override void OnRippleTouch(AutomataState state)
	{
	}

	protected override void OnBeatAction(int absBeat, Entity ent)
	{
		// Cries on the first four beats of every eight, then stays quiet for four.
		if (beatInCycle < 4)
			Cry();

		beatInCycle++;
		if (beatInCycle >= 8)
			beatInCycle = 0;
	}
}
