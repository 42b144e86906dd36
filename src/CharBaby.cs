using UnityEngine;

public class CharBaby : CharBase
{
	public AudioClip sndCry;
	int curr;

	void Cry()
	{
		if (!ent.seat)
			return;
		
		ent.HeadBump();
		// Starts a ripple from this seat with 5 as the third argument; the returned state is
		// changed here before the grid next advances it.
		AutomataState curr = ent.seat.grid.AddRipple(ent.seat.x, ent.seat.z, 5, this);
		curr.instigatorSound = sndCry;
		
		Game.instance.ui.Play(sndCry);
	}

	public override void OnRippleTouch(AutomataState state)
	{
	}

	protected override void OnBeatAction(int absBeat, Entity ent)
	{
		// Cries on the first four beats of every eight, then stays quiet for four.
		if (curr < 4)
			Cry();

		curr++;
		if (curr >= 8)
			curr = 0;
	}
}
