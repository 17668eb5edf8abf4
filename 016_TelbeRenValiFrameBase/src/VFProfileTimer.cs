using System;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Base {
	/// <summary>
	/// Profiling timer class that can accumulated elapsed time
	/// </summary>
	public class ProfileTimer {
		public string Name;
		private long AccumulatedTicks = 0;
		public bool Running = false;
		public DateTime StartTime;
        public void Reset()
        {
            // The timer is stopped first so that a running interval is not added back after the
            // total has been cleared.
            Stop();
            AccumulatedTicks = 0;
        }
		public void Start() {
			// Calling Start again while running keeps the original start time, so time is not
			// counted twice.
			if (!Running) {
				StartTime = System.DateTime.Now;
			}
			Running = true;
		}
		public long GetTicks() {
			if (Running) {
				// A running timer reports the stored total plus the time since the last Start,
				// without stopping the timer.
				return (AccumulatedTicks + (System.DateTime.Now - StartTime).Ticks);
			}
			return AccumulatedTicks;			
		}
		public void Stop() {
			if (Running) {
				AccumulatedTicks += (System.DateTime.Now - StartTime).Ticks;
			}
			Running = false;
		}
	}
	
	/// <summary>
	/// Manages named profiling timers.
	/// Only one VFProfileTimer instance exists for each process.
	/// </summary>
	public class VFProfileTimer {
		/// <summary>
		/// The list is static but is created in the constructor, so it exists only after Instance
		/// has been read once.
		/// </summary>
		private static List<ProfileTimer> m_Timer;
		private static VFProfileTimer m_Me;

		/// <summary>
		/// Constructor
		/// </summary>
		private VFProfileTimer() {
			m_Timer = new List<ProfileTimer>();
		}

		/// <summary>
		/// Returns the instance of the object
		/// </summary>
		public static VFProfileTimer Instance {
			get {
				// Creation is not locked, so concurrent first calls could each build an instance
				// and replace the timer list.
				if (m_Me == null) {
					m_Me = new VFProfileTimer();                    
				}
				return m_Me;
			}
		}
		/// <summary>
		/// Retreive the timer with specified name, a new one is created if none exists
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public ProfileTimer GetTimer(string name) {
            // The first timer with a matching name is returned; names are compared exactly, and
            // null is allowed as a name.
            foreach (ProfileTimer timer in m_Timer) {
                if (timer.Name == name) {
                    return timer;
                }
            }
            // nothing found -> instanciate a new timer
            ProfileTimer t = new ProfileTimer();
            t.Name = name;
            m_Timer.Add(t);
            return t;
		}
		/// <summary>
		/// Deletes a timer with specified name
		/// </summary>
		/// <param name="name"></param>
		public void DeleteTimer(string name) {
            for (int i = 0; i < m_Timer.Count; i++) {
                if (m_Timer[i].Name==name) {
                    // After a removal the index still advances, so a directly following timer with
                    // the same name is skipped. GetTimer never creates such duplicates.
                    m_Timer.RemoveAt(i);
                }
            }
		}
	}
}
