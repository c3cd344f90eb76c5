using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace X3D
{
	/// <summary>
	/// One placed, animated use of a shared enModel. It holds a reference on the model until
	/// Dispose.
	/// </summary>
	public class enModelInstance : IDisposable, IComparable
	{
		public const float DefaultPlaybackRate = 1;
		public const float DefaultTransitionTime = 0;
		

		public enModelInstance(enModel model, float currentTime)
		{	
			this.model = model;
			// Paired with the Release in Dispose.
			model.AddRef();
		}
		
		
		public enModel Model { get { return model; } }
		public enMotion CurrentMotion { get { return currentMotion; } }


		public void SetPlaybackRate(float playbackRate, float currentTime)
		{
			// Keeps the same fraction of the motion when the rate changes. For example, 1 s into a
			// 4 s motion at rate 1, then rate 2 gives a 2 s duration, so startTime becomes
			// currentTime - 0.5.
			float backupTime = GetMotionTime(currentTime, currentMotionDuration);
			float percentBackedUp = backupTime / currentMotionDuration;

			this.PlaybackRate = playbackRate;
			
			currentMotionDuration = currentMotion.Duration * invPlaybackRate;
			startTime = currentTime - percentBackedUp * currentMotionDuration;
		}

		public void StopCurrentMotion(float currentTime)
		{
			if(loop)
			{
				// Only the default motion keeps looping; any other motion ends its current cycle
				// and then hands over.
				loop = object.ReferenceEquals(currentMotion, model.DefaultMotion);

				// we want to play the default motion, so switch to that ...

				if(!loop)
				{
					float backup = GetMotionTime(currentTime, currentMotionDuration);
					// The default motion starts when the current cycle ends.
					this.defaultMotionStartTime = startTime + currentMotionDuration;
				}
			}
		}

		public void PlayMotion(enMotion motion, float startTime, bool startOver)
		{
			PlayMotion(motion, startTime, startOver, DefaultTransitionTime, DefaultPlaybackRate);
		}
		public void PlayMotion(enMotion motion, float startTime, bool startOver, float transitionTime)
		{
			PlayMotion(motion, startTime, startOver, transitionTime, DefaultPlaybackRate);
		}
		public void PlayMotion(enMotion motion, float startTime, bool startOver, float transitionTime, float playbackRate)
		{
			// Asking again for the motion already playing does not restart it unless startOver is
			// set.
			if(!startOver && currentMotion != null && currentMotion.Name == motion.Name)
				return;

			this.PlaybackRate = playbackRate;
			this.startTime = startTime;
			currentMotion = motion;
			// Duration is scaled by the inverse rate, so PlaybackRate must be set first. A rate of
			// 0 gives an infinite inverse.
			currentMotionDuration = motion.Duration * invPlaybackRate;
			loop = true;
			this.transitionTime = transitionTime;
		}

		internal void Update(Microsoft.DirectX.Direct3D.Device device, float currentTime, uint currentFrame)
		{
			// see if we need to update our resource

			if(lastFrameUpdated != currentFrame)
			{
				float motionTime;

				// if we haven't updated last frame then find place to stitch up animation
				if(lastFrameUpdated != currentFrame - 1)
				{
					if(!loop && defaultMotionStartTime <= currentTime)
						PlayMotion(model.DefaultMotion, defaultMotionStartTime, true, DefaultTransitionTime, DefaultPlaybackRate);

					motionTime = GetMotionTime(currentTime, currentMotionDuration);
					
					// complete transition
					frame1 = 0;
					frame2 = 1;
					transitionTime = 0;
				}
				else
				{
					motionTime = currentTime - startTime;

					// A looping motion moves startTime forward by whole cycles; a finished
					// one-shot switches to the default motion.
					if(motionTime >= currentMotionDuration)
					{
						if(!loop)
						{
							PlayMotion(model.DefaultMotion, defaultMotionStartTime, true, DefaultTransitionTime, DefaultPlaybackRate);
							motionTime = currentTime - startTime;
						}
						else
						{
							motionTime -= currentMotionDuration;
							startTime += currentMotionDuration;
						}

						// complete transition
						frame1 = 0;
						frame2 = 1;
					}
				}


				// complete transition
				transitionTime = DefaultTransitionTime;
				
				lastMotion = currentMotion;
				SetFrames(currentMotion, motionTime, frame1);
				lastMotionTime = motionTime;
				// Update runs at most once per frame number; later calls in the same frame only
				// rebind the streams.
				lastFrameUpdated = currentFrame;
			}

			
			// now setup the streams!
			device.SetStreamSource(0, lastMotion.Frames[frame1], 0);
			device.SetStreamSource(1, currentMotion.Frames[frame2], 0);
			
			// hack this in for now
			enGameForm.EffectPool.BlendWeights = new Vector4(1 - blend, blend, 0, 0);
		}

	
		/// <summary>
		/// Sorts by model, then motion, then start time, so instances sharing resources end up next
		/// to each other.
		/// </summary>
		public int CompareTo(object obj)
		{
			if(obj == null)
				return -1;

			enModelInstance mi = (enModelInstance)obj;
			
			int result = model.ResourceID.CompareTo(mi.model.ResourceID);
			
			if(result == 0)
			{
				// models are the same, now compare their motions
				result = currentMotion.ResourceID.CompareTo(mi.currentMotion.ResourceID);
				
				if(result == 0)
				{
					// ok, the same motions, now compare their starttimes
					result = startTime.CompareTo(mi.startTime);
				}
			}

			return result;
		}

		public void Dispose()
		{
			// release our ref
			model.Release();
			model = null;
		}

		
		// get's the motion time relative to the given startTime and
		// motionDur, if motionDur has rolled over, then it resets the startTime
		private float GetMotionTime(float currentTime, float motionDuration)
		{
			// If the time has passed one duration, startTime snaps to the start of the current
			// cycle. For example, 9.5 s into a 4 s motion gives startTime = currentTime - 1.5.
			float motionTime = currentTime - startTime;

			if(motionTime >= motionDuration)
			{
				// then move the startTime so it stays synchronized
				
				float ratio = motionTime / motionDuration;
				ratio -= (float)Math.Floor(ratio);
				
				startTime = currentTime - ratio * motionDuration;
				motionTime = currentTime - startTime;

				frame1 = 0;
			}

			return motionTime;
		}

		
		
		private float PlaybackRate
		{
			set { playbackRate = value; invPlaybackRate = 1f / playbackRate; }
		}
		
		
		private void SetFrames(enMotion motion, float motionTime, int startFrame)
		{
			// first, quick out if they only have 1 frame
			int numFrames = motion.Frames.Length;
			if(numFrames == 1)
			{
				frame1 = frame2 = 0;
				blend = 0;
				return;
			}

			// protect us first
			if(startFrame >= numFrames)
				startFrame = numFrames - 1;
			
			
			// now search for the frames, always start going forward for now, even
			// though we'll run into a time-limit all the time, this just seems more
			// robust and I don't want to think about it right now
			frame1 = startFrame;
			// Searches from the hinted frame unless time is before it, in which case it starts
			// from frame 0.
			if(motionTime < motion.FrameTimes[frame1] * invPlaybackRate)
				frame1 = 0;
			frame2 = frame1 + 1;

			if(frame2 >= numFrames)
			{
				// Past the last key frame, it blends from the last frame back to frame 0 so the
				// loop wraps smoothly.
				blend = (motionTime - motion.FrameTimes[frame1] * invPlaybackRate) 
					/ (motion.FrameDurations[frame1] * invPlaybackRate);
				frame2 = 0;
				return;
			}

			// loop over and search for the frames
			for(; frame2 < numFrames; ++frame1, ++frame2)
			{
				if(motionTime >= motion.FrameTimes[frame1] * invPlaybackRate &&
					motionTime < motion.FrameTimes[frame2] * invPlaybackRate)
				{
					blend = (motionTime - motion.FrameTimes[frame1] * invPlaybackRate) 
						/ (motion.FrameDurations[frame1] * invPlaybackRate);
					return;
				}
			}

			// ok, this is kinda fubar, this shouldn't happen, this means they
			// setup their motion wrong, but instead of asserting or throwing
			// let's just use the last frame
			blend = (motionTime - motion.FrameTimes[frame1] * invPlaybackRate) 
				/ (motion.FrameDurations[frame1] * invPlaybackRate);
			frame2 = 0;
		}


		public Matrix WorldTransform = Matrix.Identity;
		public float AlphaMultiplier = 1f;

		
		
		private enModel model = null;
		private bool loop = true;
		private enMotion currentMotion = null;
		private float startTime = 0;
		private float playbackRate = DefaultPlaybackRate;
		private float invPlaybackRate;
		private float transitionTime = DefaultTransitionTime;
		private float defaultMotionStartTime = 0;
		private float lastMotionTime = 0;
		private uint lastFrameUpdated = 0xffffffff;
		private float blend = 0;
		private float currentMotionDuration = 0;
		private enMotion lastMotion = null;
		private int frame1 = 0;
		private int frame2 = 1;
		
	} // class enModelInstance
}
