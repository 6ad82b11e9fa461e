/*
 * Drives objects that implement ITickable from Unity's Update, giving each its own stopwatch so it
 * receives time measured since it registered rather than since the game started. Register starts a
 * stopwatch at zero, paused if the ticker is paused; each frame computes the delta from that
 * stopwatch's previous reading. Pause and Resume, also triggered by the "GamePaused" and
 * "GameResumed" messages, pause and resume every stopwatch together.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.Utils;

namespace Cynora.ProjectZ
{
	public sealed class Ticker : UnityPersistentSingleton<Ticker>, IPauseable
	{
		bool paused = false;

		List<TickableState> tickables = new List<TickableState> ();

		private class TickableState
		{
			public ITickable tickable;
			public Stopwatch stopWatch;
			/// <summary>
			/// Stopwatch reading at the last tick, the base for the next delta; starts at 0 to
			/// match the stopwatch's zero start.
			/// </summary>
			public float previousTotalTime;

			public TickableState (ITickable tickable, Stopwatch stopWatch)
			{
				this.tickable = tickable;
				this.stopWatch = stopWatch;
				this.previousTotalTime = 0;
			}
		}

		protected override void Awake ()
		{
			base.Awake ();
			Messenger.AddListener("GamePaused", OnGamePaused);
			Messenger.AddListener("GameResumed", OnGameResumed);
		}
		
		public bool Paused {
			get {
				return paused;
			}
			private set {
				paused = value;
			}
		}

		public void Pause ()
		{
			if (Paused) {
				return;
			}

			foreach (TickableState state in tickables) {
				state.stopWatch.Pause ();
			}

			Paused = true;
		}

		public void Resume ()
		{
			if (!Paused) {
				return;
			}

			foreach (TickableState state in tickables) {
				state.stopWatch.Resume ();
			}

			Paused = false;
		}

		public void Register (ITickable tickable)
		{
			Stopwatch stopWatch = new Stopwatch ();
			TickableState state = new TickableState (tickable, stopWatch);
			// Started at 0, so TotalTime is the time since registration; a tickable added while
			// paused stays frozen until Resume.
			stopWatch.Start (0);
			if (Paused) {
				stopWatch.Pause ();
			}
			tickables.Add (state);
		}

		public void Unregister (ITickable tickable)
		{
			// Removes only the first matching entry: registering the same object twice gives two
			// entries, and each Unregister removes one.
			TickableState state = tickables.Find (e => e.tickable == tickable);
			if (state != null) {
				tickables.Remove (state);
			}
		}

		void Update ()
		{
			if (Paused) {
				return;
			}

			foreach (TickableState state in tickables) {
				if (state.stopWatch.Paused) {
					continue;
				}

				// An exception from one tickable is logged and the loop moves on, so the remaining
				// tickables still get this frame's update.
				try {
					TickerTime time = ProcessTick (state);
					state.tickable.Update (time);
				} catch (Exception e) {
					Debug.LogException (e);
				}
			}
		}

		private TickerTime ProcessTick (TickableState tickableState)
		{
			float totalTime = tickableState.stopWatch.ElapsedTime;
			// Example: readings of 1.50 then 1.52 give DeltaTime 0.02 and TotalTime 1.52; on the
			// first tick the delta equals the total, since previousTotalTime starts at 0.
			float deltaTime = totalTime - tickableState.previousTotalTime;
			TickerTime time = new TickerTime (deltaTime, totalTime);
			tickableState.previousTotalTime = totalTime;
			return time;
		}

		private void OnGamePaused ()
		{
			Pause ();
		}

		private void OnGameResumed ()
		{
			Resume ();
		}

		private void OnDisable ()
		{
			// Dropping all registrations on disable means tickables must register again if the
			// ticker is re-enabled.
			tickables.Clear ();
			Messenger.RemoveListener ("GamePaused", OnGamePaused);
			Messenger.RemoveListener ("GameResumed", OnGameResumed);
		}

		void OnApplicationQuit()
		{
			DestroyImmediate(gameObject);
		}
	}

	/// <summary>
	/// Structure containing total time elapsed since Ticker started and 
	/// time elapsed since last time Update was called.
	/// </summary>
	public struct TickerTime {

		public TickerTime (float deltaTime, float totalTime)
		{
			DeltaTime = deltaTime;
			TotalTime = totalTime;
		}

		/// <summary>
		/// Time elapsed since last time Update was called.
		/// </summary>
		public float DeltaTime { get; private set; }

		/// <summary>
		/// Time elapsed since Ticker started.
		/// </summary>
		public float TotalTime { get; private set; }
	}
}
