using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace jalvabex.prirovex.monocle.server {
	/// <summary>
	/// Keeps a server-aligned clock by adding a sampled offset to device UTC, and raises tick about
	/// once a second.
	/// </summary>
	public class TimeManager : MonoBehaviour {
#region service
		public SyncTimeSignal<SyncTimeCommandParameters> syncTimeSignal;

		public ILocalConfigService localConfService;
#endregion service

#region members
		// Bridge to Java: subtract this value from Java milliseconds timestamps for use with this class
		public static DateTime UTCBaseTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		// How often the server will re-sync, in seconds
		public const float SYNC_FREQ_SEC = 5f * 60f;

		public event TimeTickEventHandler tick;

		/// <summary>
		/// Device UTC plus the server offset and the debug offset; e.g. offset 1500 and debugOffset
		/// 0 gives a clock 1.5 s ahead of the device.
		/// </summary>
		public DateTime time {
			get { 
				return DateTime.UtcNow.AddMilliseconds( offset + debugOffset );
			}
		}
		public DateTime coreTime {
			get {
				// Return the real time as reported by the server (no debug offset)
				return time.AddMilliseconds( -debugOffset );
			}
		}

		// Timestamp difference between device time and server time, in milliseconds
		private long offset = 0;

		// Offset for debugging to simulate time difference.  Positive value makes it seem time is in the future.
		public long debugOffset { get; set; }

		/// <summary>
		/// Set while the current run counts as an initial sync, so the next sync follows at once
		/// instead of after SYNC_FREQ_SEC.
		/// </summary>
		private bool doingInitialSync = false;
        /// <summary>
        /// Shared by every sample in one run; reset to null once the run ends or fails.
        /// </summary>
        private string currentSyncID;
        
        /// <summary>
        /// Samples gathered in a normal run; an initial run takes one.
        /// </summary>
        const int NUM_SAMPLES = 5;
        const float DELAY_BETWEEN_SAMPLES_SEC = 0.3f;
        int targetSampleCount = 0;
        List<double> samples = new List<double>();
		/// <summary>
		/// Starts equal to TIME_OUT so the first Update raises tick at once.
		/// </summary>
		protected float ticker = 1f;
		protected float TIME_OUT = 1f;
#endregion members

#region mono_messages
		/// <summary>
		/// Restores a stored debug offset before and after starting the first sync.
		/// </summary>
		void Awake() {
			if( PlayerPrefs.HasKey( "DEBUG_TIME_OFSET_KEY" ) ) {
				long offset = 0;
				if( long.TryParse( PlayerPrefs.GetString( "DEBUG_TIME_OFSET_KEY" ), out offset ) ) {
					debugOffset = offset;
				}
			}

			// Initial sync takes one sample so a usable offset comes quickly.
			StartCoroutine( SyncTime( 0f, true ) );

			// Must do this AFTER sync is post so hourlies have valid time after init. This would be a terrible construct for 
			// initialization code. Non-initializaion code shouldn't rely on hourly ticks to be elapsed until offset has been calculated though.
			if( PlayerPrefs.HasKey( "DEBUG_TIME_OFSET_KEY" ) ) {
				long offset = 0;
				if( long.TryParse( PlayerPrefs.GetString( "DEBUG_TIME_OFSET_KEY" ), out offset ) ) {
					debugOffset = offset;
				}
			}
		}

		/// <summary>
		/// Raises tick once per TIME_OUT seconds of frame time; leftover time is dropped, not
		/// carried over.
		/// </summary>
		void Update() {
			ticker += Time.deltaTime;
			if( ticker >= TIME_OUT ) {
				if( tick != null ) {
					tick();
				}
				ticker = 0f;
			}
		}

		private void OnApplicationPause( bool paused ) {
			if( paused == false ) {

				// Stops any pending sync so two runs never add to the same sample list.
				StopAllCoroutines();

				// Receiving an application resume signal means that the network may have gone down/up since our last 
				// sample. To avoid partial samples getting us in a weird state, dump all current samples.
				samples.Clear();
				currentSyncID = null;

				StartCoroutine( SyncTime( 0f, true ) );
			}
		}
#endregion mono_messages

		/// <summary>
		/// Waits for the signal to be injected, then for the delay, then requests one offset
		/// sample.
		/// </summary>
		IEnumerator SyncTime( float delay, bool initialSync ) {
			doingInitialSync = initialSync;
            // One sample for an initial run, NUM_SAMPLES for a normal one.
            targetSampleCount = initialSync ? 1 : NUM_SAMPLES;

            if( currentSyncID == null ) {
            	currentSyncID = System.Guid.NewGuid().ToString();
            }

            // The signal is injected after startup, so wait frame by frame until it is set.
            while( syncTimeSignal == null ) {
            	yield return null;
            }

            yield return new WaitForSeconds( delay );

			syncTimeSignal.Dispatch( new SyncTimeCommandParameters {
				SyncID = currentSyncID, 
				SuccessCallback = this.OnGetTimeSuccess,
				FailedCallback = this.OnGetTimeError
			});
		}

		/// <summary>
		/// Sets a debug offset in milliseconds and saves it in PlayerPrefs so it survives restarts.
		/// </summary>
		public void SetDebugTime( double debugTimeOffset ) {
			debugOffset = (long)debugTimeOffset;

			PlayerPrefs.SetString( "DEBUG_TIME_OFSET_KEY", debugOffset.ToString() );

		    Debug.Log( "SetDebugTime:" + time.ToLongDateString() );
		}

		public void ClearDebugOffset() {
			debugOffset = 0;
			PlayerPrefs.DeleteKey( "DEBUG_TIME_OFSET_KEY" );

		    Debug.Log( "Cleared debug time" );
		}

        /// <summary>
        /// Adds one sample; finishes the run when enough are gathered, otherwise asks again after
        /// DELAY_BETWEEN_SAMPLES_SEC.
        /// </summary>
        private void OnGetTimeSuccess( string syncID, long offset) {
            if( syncID != currentSyncID ) {
                return;
            }
            samples.Add( offset );

            if( samples.Count >= targetSampleCount ) {
                // Done sampling; calculate new offset and schedule next sync.
                currentSyncID = null;

                long? newOffsetNullable = CalculateOffsetFromSamples();
	            // A null result keeps the previous offset.
	            if( newOffsetNullable != null) {
					this.offset = newOffsetNullable.Value;
                }

                // After an initial run the first full sync starts at once; afterwards every
                // SYNC_FREQ_SEC (300 s).
                StartCoroutine( SyncTime( doingInitialSync ? 0f : SYNC_FREQ_SEC, false ) );
            }

            else {
                // Take another sample shortly
                StartCoroutine( SyncTime( DELAY_BETWEEN_SAMPLES_SEC, doingInitialSync ) );
            }
        }

        /// <summary>
        /// On failure all samples are dropped and a single-sample sync is retried after 5 seconds.
        /// </summary>
        private void OnGetTimeError( string syncID, string httpError, jalvabex.prirovex.monocle.server.Requests.ErrorResponse errorResponse ) {
            if( syncID != currentSyncID ) {
                return;
            }
            // Ditch all samples
            samples.Clear();

            // Wait a bit and try syncTimeing agains
            currentSyncID = null;
            StartCoroutine( SyncTime( 5, true ) );
        }

		/// <summary>
		/// Fewer than NUM_SAMPLES samples uses the first one; a full set is filtered around the
		/// median and averaged. Clears the samples every time.
		/// </summary>
		private long? CalculateOffsetFromSamples() {
			if( samples.Count < 1 ) {
				return null;
			}

			else if( samples.Count < NUM_SAMPLES ) {
				long sample = (long)samples[0];
				samples.Clear();
				return sample;
			}

			else {
				// Median needs sorted values.
				samples.Sort();

				// Compute statistics
				double median = Median( samples );
				double mean = Mean( samples );
				double stdev = StdDev( mean, median, samples );

				// Filter out samples more than 1 std. dev. away from the median
				List<double> filteredSamples = samples.FindAll( sample => Math.Abs( sample - median ) <= stdev );
				samples.Clear();

				// If all samples were culled (unlikely), use all of the samples and a null median
				if( filteredSamples.Count < 1 ) {
					Debug.LogWarningFormat( "[TimeManager] Couldn't compute offset from samples: mean {0} / median {1} / stdev {2} / numUsedSamples {3}", mean, median, stdev, filteredSamples.Count );
					return null;
				}

				// Compute the mean offset from the post-filtered samples
				double newOffset = Mean( filteredSamples );

				Debug.LogFormat( "[TimeManager] Computed offset {0} from {1} samples: mean {2} / median {3} / stdev {4} / numUsedSamples {5}", newOffset, NUM_SAMPLES, mean, median, stdev, filteredSamples.Count );
				return (long)newOffset;
			}
		}

		/// <summary>
		/// Population standard deviation from the mean, rounded to a whole number; median is passed
		/// in but not used.
		/// </summary>
		private static double StdDev( double mean, double median, List<double> values ) {
			List<double> varianceOfSamples = new List<double>();

			// Each value is converted to long, so fractional parts are cut off.
			foreach( long value in values ) {
				varianceOfSamples.Add( Math.Pow( value - mean, 2 ) );
			}

			double average = Mean( varianceOfSamples );
			return Math.Round( Math.Sqrt( average ) );
		}

		/// <summary>
		/// A list with no items gives NaN from 0/0.
		/// </summary>
		private static double Mean( List<double> values ) {
			double total = 0;

			foreach( long value in values ) {
				total += value;
			}

			return total / (double)values.Count;
		}

		/// <summary>
		/// Expects a sorted list; an even count averages the two middle values and rounds, e.g. 100
		/// and 103 give 102.
		/// </summary>
		private static double Median( List<double> values ) {
			if( values.Count % 2 != 0 ) {
				return values[values.Count / 2];
			}

			return Math.Round( (double)( values[values.Count / 2 - 1] + values[values.Count / 2] ) / 2.0 );
		}

		/// <summary>
		/// Converts milliseconds since the Unix epoch to a UTC DateTime.
		/// </summary>
		public static DateTime JavaTimeStampToDateTime( long javaTimeStamp ) {
            return UTCBaseTime.AddMilliseconds( javaTimeStamp );
		}

		/// <summary>
		/// Converts to UTC first, so local times give the same timestamp.
		/// </summary>
		public static long DateTimeToJavaTimeStamp( DateTime dateTime ) {
			return (long)( dateTime.ToUniversalTime() - UTCBaseTime ).TotalMilliseconds;
		}

        /// <summary>
        /// Formats without days, so spans of 24 hours or more lose whole days; e.g. 1h 5m 9s gives
        /// "1h 05m 09s".
        /// </summary>
        public string TimeSpanAsDisplayString( TimeSpan span, bool includeSeconds = true ) {
            if( includeSeconds ) {
                if( span.Hours == 0 && span.Minutes == 0 ) {
                    return string.Format( "{0:D1}s", span.Seconds );
                } else if( span.Hours == 0 ) {
                    return string.Format( "{0:D1}m {1:D2}s", span.Minutes, span.Seconds );
                } else {
                    return string.Format( "{0:D1}h {1:D2}m {2:D2}s", span.Hours, span.Minutes, span.Seconds );
                }
            } else {
                if( span.Hours != 0 ) {
                    return string.Format( "{0:D1}h {1:D2}m", span.Hours, span.Minutes );
                } else {
                    return string.Format( "{0:D1}m", span.Minutes );
                }
            }
        }
	}
}
