/*
 * Keeps the rhythm. Each frame it counts elapsed time down in pulsePeriod steps, and for each step
 * it fires pre-pulse, then pulse, then any due beat events, then post-pulse, in that order. Other
 * components reach it through the static instance set in Awake.
 */
using UnityEngine;

public class Game : MonoBehaviour
{
	public static Game instance;
	public Plane plane;
	public UI ui;

	public int pulsesPerBeat = 4;
	public float pulsePeriod = 1f;
	public float nextPulseTime { get; private set; }
	public float nextBeatTime
	{
		get
		{
			// Adds the rest of the current pulse to the whole pulses still to count down. For
			// example, 0.3 left plus 2 pulses of 1 second each gives 2.3.
			return nextPulseTime + nextBeatPulses * pulsePeriod;
		}
	}
	public float beatPeriod
	{
		get
		{
			return pulsePeriod * pulsesPerBeat;
		}
	}
	public int nextBeatPulses { get; private set; }

	int _checkpoints;
	public int checkpoints
	{
		get
		{
			return _checkpoints;
		}
		set
		{
			if (_checkpoints != value)
			{
				_checkpoints = value;
				ui.Play(ui.sndCheckpoint);
			}
		}
	}

	int _beat;
	int _pulse;

	public event System.Action<int> OnPreBeat = (i) => {};
	public event System.Action<int> OnBeat    = (i) => {};
	
	public event System.Action<int, int>  OnPrePulse  = (i,j) => {};
	public event System.Action<int, int>  OnPulse     = (i,j) => {};
	public event System.Action<int, int>  OnPostPulse = (i,j) => {};

	void Awake()
	{
		Game.instance = this;
		ui = FindObjectOfType<UI>();
	}

	void Update()
	{
		nextPulseTime -= Time.deltaTime;
		// A loop rather than a single check, so a long frame that spans several periods still
		// fires every missed pulse in order.
		while (nextPulseTime < 0)
		{
			nextPulseTime += pulsePeriod;

			OnPrePulse.Invoke(_pulse, _pulse % pulsesPerBeat);
			OnPulse.Invoke(_pulse, _pulse % pulsesPerBeat);

			nextBeatPulses--;
			// After passing zero the count reloads to pulsesPerBeat - 1, so a beat fires on every
			// pulsesPerBeat pulses; with 4 that is every fourth pulse.
			if (nextBeatPulses < 0)
			{
				nextBeatPulses = pulsesPerBeat - 1;
				_beat++;

				OnPreBeat.Invoke(_beat);
				OnBeat.Invoke(_beat);

				ui.Play(ui.sndBeat, 0.5f);
			}

			OnPostPulse.Invoke(_pulse, _pulse % pulsesPerBeat);
			_pulse++;
		}
	}
}
