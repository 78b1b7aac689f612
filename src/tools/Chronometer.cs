/*
 * Stopwatch on unscaled time that runs from construction and accumulates elapsed time whenever
 * Time or Pause is read.
 */
using UnityEngine;
namespace quarefen.tools
{
	public class  Chronometer
	{
		private float lastTotalTime = UnityEngine.Time.unscaledTime;
		private float time;
		public float Time {
			get { UpdateTime(); return time; }
		}
		private bool paused;

		public void Start()
		{
			// Only resumes a paused chronometer; resetting the base time skips the paused span.
			if (!paused) return;
            lastTotalTime = UnityEngine.Time.unscaledTime;
			paused = false;
		}

		private void UpdateTime()
		{
			if (paused) return;
			time += UnityEngine.Time.unscaledTime - lastTotalTime;

			lastTotalTime = UnityEngine.Time.unscaledTime;
		}

		public float Pause()
		{
			UpdateTime();
			paused = true;
			return time;
		}

		public void Reset()
		{
			// Leaves the paused state unchanged.
			time = 0;
			lastTotalTime = UnityEngine.Time.unscaledTime;
		}
	}
}
