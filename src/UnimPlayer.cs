/*
 * Plays named frame ranges of a Unim animation as a queue of clips. Initialize loads the unim
 * data. It then reads a flags text asset of name,start,length lines into a map of frame ranges.
 * That map is cached statically per path and is given the extra ranges _ALL_ and _NONE_.
 * PlayAnimation replaces the queue and QueueAnimation appends to it; Update then advances
 * CurrentFrame on a fixed time step, decides by play type what happens past a range's end, fires
 * start, frame and completion callbacks, and renders when the frame changes. The fade methods run
 * coroutines that recolour the whole fill or sprites chosen by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

public class UnimPlayer : Unim
{
	// Publics
	public float frameRateSeconds = 1.0f / 30.0f;
	/// <summary>
	/// Path of the flags text asset; ParseAnimationFlags strips its extension and loads it through
	/// Resources.
	/// </summary>
	[SerializeField]
	[AssetPath.Attribute(typeof(TextAsset))]
	protected string UnimFlagsAsset;

	[Header("Quick Play Animation Settings")]
	public bool playAllOnAwake;
	/// <summary>
	/// When false, Initialize must be called before playing, because the frame-range map stays
	/// empty until then and every flag is rejected.
	/// </summary>
	public bool initializeOnAwake = true;

	/// <summary>
	/// Only read when playAllOnAwake is set; loopAllOnAwake takes precedence over
	/// destroyOnComplete.
	/// </summary>
	public bool loopAllOnAwake;
	public bool destroyOnComplete;

	//Public read only
	public PlayableAnimation CurrentAnimation { get { return currentAnimation; } }

	// Privates
	private static Dictionary<string, Dictionary<string, AnimationFrameSequence>> allAnimationDict = new Dictionary<string, Dictionary<string, AnimationFrameSequence>>();
	/// <summary>
	/// Frame ranges for this player's flags file; after ParseAnimationFlags it is the same
	/// dictionary object held in the static cache, so players sharing a flags path share it.
	/// </summary>
	private Dictionary<string, AnimationFrameSequence> animationSequenceByAnimationFlag = new Dictionary<string, AnimationFrameSequence>();
	/// <summary>
	/// Pending clips; PopNextAnimation falls back to a _NONE_ SingleFrame clip when this is empty.
	/// </summary>
	private Queue<PlayableAnimation> animationQueue = new Queue<PlayableAnimation>();
	private bool isPlaying = false;
	/// <summary>
	/// Null means the next playing Update pops a clip from the queue and runs its start callbacks.
	/// </summary>
	private PlayableAnimation currentAnimation;
	/// <summary>
	/// True only for the Update in which a Loop clip wrapped or a PlayOnce clip stopped on its last
	/// frame with nothing queued; reset at each playing Update.
	/// </summary>
	private bool didLoop;
	private int loopCount;

	/// <summary>
	/// Time left before the next frame step; it carries over between clips because
	/// ResetFrameAndLoopCount does not touch it.
	/// </summary>
	private float frameTimeLeft;
	/// <summary>
	/// Frame rendered in the previous Update; compared with CurrentFrame to skip rerendering and to
	/// fire OnFrame once per frame change.
	/// </summary>
	private int lastEncounteredFrame;

	/// <summary>
	/// co holds the fill fade from FadeFillColor and iCo the per-sprite fade, so starting a new
	/// fade of either kind stops the previous one of that kind.
	/// </summary>
	private Coroutine co, iCo;

	public class AnimationFrameSequence
	{
		public int StartFrame { get; private set; }
		public int AnimationLength { get; private set; }
		/// <summary>
		/// Inclusive last frame: start 10 with length 5 gives EndFrame 14.
		/// </summary>
		public int EndFrame { get { return StartFrame + (AnimationLength - 1); } }

		public AnimationFrameSequence(int frameStart, int animationLength)
		{
			this.StartFrame = frameStart;
			this.AnimationLength = animationLength;
		}
	}

	public enum PlayType { Loop, PlayOnce, SingleFrame }
	public class PlayableAnimation
	{
		public string Name { get; private set; }
		public PlayType PlayType { get; private set; }
		public int FrameOffset { get; private set; }
		/// <summary>
		/// Zero or below means loop forever, since Update only checks the limit when it is above
		/// zero.
		/// </summary>
		public int MaxLoopCount { get; private set; }
		public Action OnStart { get; private set; }
		public Action OnComplete { get; private set; }
		public Action<int> OnFrame { get; private set; }
		/// <summary>
		/// One-based positions within the range at which OnFrame fires; -1 or a number past the
		/// length maps to EndFrame, and null means fire on StartFrame only.
		/// </summary>
		public int[] OnFrameNumbers { get; private set; }

		public PlayableAnimation(
			string animationName,
			PlayType playType = PlayType.Loop,
			int frameOffset = 0,
			int maxLoopCount = -1,
			Action onStart = null,
			Action onComplete = null,
			Action<int> onFrame = null,
			int[] onFrameNumbers = null)
		{
			this.Name = animationName;
			this.PlayType = playType;
			this.FrameOffset = frameOffset;
			this.MaxLoopCount = maxLoopCount;
			this.OnStart = onStart;
			this.OnComplete = onComplete;
			this.OnFrame = onFrame;
			this.OnFrameNumbers = onFrameNumbers;
		}
	}

	/// <summary>
	/// Player-wide callbacks that receive the clip name, run after that clip's own OnStart or
	/// OnComplete.
	/// </summary>
	public Action<string> AnimationStartDelegate;
	public Action<string> AnimationCompleteDelegate;

	// Unity Calls
	protected void Awake()
	{
		if (initializeOnAwake) { Initialize(); }
	}
	protected void OnDestroy()
	{
		Destroy();
	}

	// Public Methods
	protected virtual void Initialize()
	{
		Initialize(UnimDataAsset, UnimSheetAsset, UnimFlagsAsset);
	}
	public virtual void Initialize(string unimDataFilepath, string textureFilepath, string animationFlagsFilepath)
	{
		this.UnimDataAsset = unimDataFilepath;
		this.UnimSheetAsset = textureFilepath;
		this.UnimFlagsAsset = animationFlagsFilepath;

		// InitUnim runs first because ParseAnimationFlags sizes _ALL_ from
		// unimAnim.spriteVertexTransforms.
		InitUnim(unimDataFilepath, textureFilepath, 0f, 0f);
		ParseAnimationFlags(animationFlagsFilepath);

		if (playAllOnAwake)
		{
			if (loopAllOnAwake)
			{
				PlayAnimation("_ALL_", PlayType.Loop, 0);
				return;
			}
			else if (destroyOnComplete)
			{
				// The completion callback destroys this player once the single pass over _ALL_
				// ends.
				PlayAnimation("_ALL_", PlayType.PlayOnce, 0, -1, null, () => Destroy());
				return;
			}

			PlayAnimation("_ALL_", PlayType.PlayOnce, 0);
		}
		else
		{
			Stop();
		}
	}
	protected void Update()
	{
		if (isPlaying)
		{
			if (currentAnimation == null)
			{
				// PlayAnimation and ClearAnimationQueue null currentAnimation, so a newly played
				// clip starts here with its offset and a fresh loop count.
				currentAnimation = PopNextAnimation();
				// Initial animation start
				ResetFrameAndLoopCount(withOffset: true, resetLoopCount: true);
				RunAnimationStartDelegates(currentAnimation);
			}

			// Frame increment logic
			// Currently, animations are built with PowerShell script and their frame played at 30FPS.
			// Not sure if it would be worth having per frame rate settings, by default though Unity's
			// Update() is called based on FPS. Only bad thing is when return FPS is too low the logic in Update()
			// will slow down and not match.
			frameTimeLeft -= Time.deltaTime;
			// With frameRateSeconds 1/30 (about 0.033) and frameTimeLeft at -0.09, the loop steps
			// three frames and leaves about 0.01, so a long frame advances several animation
			// frames at once; SingleFrame clips use up the time without moving.
			if (frameTimeLeft <= 0)
			{
				while (frameTimeLeft < 0)
				{
					if (currentAnimation.PlayType != PlayType.SingleFrame)
					{
						this.CurrentFrame++;
					}
					frameTimeLeft += frameRateSeconds;
				}
			}

			didLoop = false;
			// Past the inclusive end of the current range; what follows depends on the play type.
			if (this.CurrentFrame > animationSequenceByAnimationFlag[currentAnimation.Name].EndFrame)
			{
				var oldAnim = currentAnimation;
				switch (currentAnimation.PlayType)
				{
					case PlayType.Loop:
						this.loopCount++;
						// loopCount counts finished passes, so MaxLoopCount 2 plays the range
						// three times: the third overrun makes loopCount 3, which exceeds the
						// limit.
						if (currentAnimation.MaxLoopCount > 0 && this.loopCount > currentAnimation.MaxLoopCount)
						{
							if (QueuedAnimationsAvailable)
							{
								// PlayNextAnimation runs the finished clip's completion callbacks
								// before starting the next one.
								PlayNextAnimation(oldAnim);
							}
							else
							{
								StickCurrentAnimationToLastFrame();
								RunAnimationCompleteDelegates(oldAnim);
							}
						}
						else
						{
							// Later passes restart at StartFrame; FrameOffset applies only to the
							// first pass.
							ResetFrameAndLoopCount(withOffset: false, resetLoopCount: false);
							didLoop = true;
						}
						break;
					case PlayType.PlayOnce:
						if (QueuedAnimationsAvailable)
						{
							PlayNextAnimation(oldAnim);
						}
						else
						{
							StickCurrentAnimationToLastFrame();
							didLoop = true;
							RunAnimationCompleteDelegates(oldAnim);
						}
						break;
					// SingleFrame never increments CurrentFrame, so it reaches here only if its
					// start frame plus offset already lies past EndFrame; otherwise it holds that
					// frame until the queue is cleared.
					case PlayType.SingleFrame:
						if (QueuedAnimationsAvailable)
						{
							PlayNextAnimation(oldAnim);
						}
						else
						{
							// Unlike the other play types, no completion callbacks run here.
							StickCurrentAnimationToLastFrame();
						}
						break;
				}
			}

			// OnFrame delegate logic
			if (IsRunFrameDelegate(currentAnimation))
			{
				RunFrameDelegates(currentAnimation);
			}
		}
		
		// Update unim transforms on different frames or run it in a coroutine if animation is needed on frame 0.
		if (lastEncounteredFrame != CurrentFrame || co != null)
		{
			// co is assigned by FadeFillColor and nothing in this class sets it back to null, so
			// after any fill fade this renders every Update and fill colour changes show even when
			// the frame stays the same.
			RenderUnimFrame();
			lastEncounteredFrame = CurrentFrame;
		}
	}
	/// <summary>
	/// Order matters: the finished clip's completion callbacks run before the next clip is popped,
	/// placed on its start frame and sent its start callbacks.
	/// </summary>
	private void PlayNextAnimation(PlayableAnimation finishedAnim)
	{
		RunAnimationCompleteDelegates(finishedAnim);
		currentAnimation = PopNextAnimation();
		ResetFrameAndLoopCount(withOffset: true, resetLoopCount: true);
		RunAnimationStartDelegates(currentAnimation);
	}
	/// <summary>
	/// Fires OnFrame at most once per frame change, because lastEncounteredFrame is only updated at
	/// the end of Update, after this check.
	/// </summary>
	private bool IsRunFrameDelegate(PlayableAnimation anim)
	{
		if ((anim.OnFrame == null) || (this.CurrentFrame == lastEncounteredFrame))
		{
			return false;
		}

		if (anim.OnFrameNumbers == null)
		{
			if (this.CurrentFrame == animationSequenceByAnimationFlag[currentAnimation.Name].StartFrame)
			{
				return true;
			}
		}
		else
		{
			for (int i = 0; i < anim.OnFrameNumbers.Length; i++)
			{
				// With start 10 and end 14, number 3 gives frame 12, while 9 or -1 gives 14.
				var frameValue = animationSequenceByAnimationFlag[currentAnimation.Name].StartFrame + (anim.OnFrameNumbers[i] - 1);
				// Account for animation playable animation length
				if (frameValue > animationSequenceByAnimationFlag[currentAnimation.Name].EndFrame || anim.OnFrameNumbers[i] == -1)
				{
					frameValue = animationSequenceByAnimationFlag[currentAnimation.Name].EndFrame;
				}

				if (this.CurrentFrame == frameValue)
				{
					return true;
				}
			}
		}

		return false;
	}
	private void RunFrameDelegates(PlayableAnimation anim)
	{
		if (anim.OnFrame != null)
		{
			anim.OnFrame(this.CurrentFrame);
		}
	}
	private void RunAnimationCompleteDelegates(PlayableAnimation anim)
	{
		if (anim.OnComplete != null)
		{
			anim.OnComplete();
		}
		
		if (AnimationCompleteDelegate != null)
		{
			AnimationCompleteDelegate(anim.Name);
		}
	}
	private void RunAnimationStartDelegates(PlayableAnimation anim)
	{
		if (anim.OnStart != null)
		{
			anim.OnStart();
		}

		if (AnimationStartDelegate != null)
		{
			AnimationStartDelegate(anim.Name);
		}
	}
	private bool QueuedAnimationsAvailable { get { return animationQueue.Count > 0; } }
	private PlayableAnimation PopNextAnimation()
	{
		// The _NONE_ range this fallback names is always added by ParseAnimationFlags.
		return (animationQueue.Count > 0) ? animationQueue.Dequeue() : new PlayableAnimation("_NONE_", PlayType.SingleFrame);
	}
	private void ResetFrameAndLoopCount(bool withOffset = false, bool resetLoopCount = false)
	{
		if (currentAnimation != null)
		{
			// An offset that lands past EndFrame makes the next Update treat the clip as finished.
			this.CurrentFrame = animationSequenceByAnimationFlag[currentAnimation.Name].StartFrame + (withOffset ? currentAnimation.FrameOffset : 0);
		}
		
		if (resetLoopCount) { this.loopCount = 0; }
	}
	private void StickCurrentAnimationToLastFrame()
	{
		this.CurrentFrame = animationSequenceByAnimationFlag[currentAnimation.Name].EndFrame;
		// Stop only clears isPlaying; Update still renders this last frame because it differs from
		// lastEncounteredFrame.
		Stop();
	}
	private void ParseAnimationFlags(string filePath)
	{
		// A cache hit reuses the ranges built by any player that loaded the same path, including
		// an _ALL_ length taken from that earlier unim; on a miss TryGetValue leaves the field
		// null, so it is replaced next.
		if (!allAnimationDict.TryGetValue(filePath, out animationSequenceByAnimationFlag))
		{
			animationSequenceByAnimationFlag = new Dictionary<string, AnimationFrameSequence>();

			//Get coordinates from "Unim Flags Unity Path Assets" text asset files.
			string assetPath = AssetPath.ConvertToResourcesPath(System.IO.Path.ChangeExtension(filePath, null));
			// A missing asset yields null, and then only the two built-in ranges are created.
			TextAsset unimFlags = Resources.Load<TextAsset>(assetPath);

			//Internal handling of non included unim coordinates and sprite sheet textures.
			if (unimFlags != null)
			{
				//Handle python created text file coordinates.
				string[] coords = unimFlags.text.Trim().Split('\n');
				for (int i = 0; i < coords.Length; i++)
				{
					// Each line must read "name,startFrame,length". A trailing newline is trimmed;
					// a blank line inside makes int.Parse or valPair[1] throw, and a duplicate name
					// makes Add throw.
					string[] valPair = coords[i].Split(',');
					animationSequenceByAnimationFlag.Add(valPair[0], new AnimationFrameSequence(int.Parse(valPair[1]), int.Parse(valPair[2])));
				}
				// Special animation for playing all frames in unim animation
				animationSequenceByAnimationFlag.Add("_ALL_", new AnimationFrameSequence(1, unimAnim.spriteVertexTransforms.Length - 1));
				// _ALL_ covers frames 1 through spriteVertexTransforms.Length - 1 and _NONE_ is
				// frame 0 alone, the range of the fallback clip; a flags file that names either
				// one makes Add throw.
				animationSequenceByAnimationFlag.Add("_NONE_", new AnimationFrameSequence(0, 1));

				Resources.UnloadAsset(unimFlags);
			}
			else
			{
				//If no text asset a default animation is created based of unim file.
				animationSequenceByAnimationFlag.Add("_ALL_", new AnimationFrameSequence(1, unimAnim.spriteVertexTransforms.Length - 1));
				animationSequenceByAnimationFlag.Add("_NONE_", new AnimationFrameSequence(0, 1));
			}

			// Caching
			allAnimationDict[filePath] = animationSequenceByAnimationFlag;
		}
	}
	public virtual void QueueAnimation(string animationFlag, 
		PlayType playType = UnimPlayer.PlayType.Loop, 
		int frameOffset = 0, 
		int maxLoopCount = -1, 
		Action onStart = null, 
		Action onComplete = null, 
		Action<int> onFrame = null,
		int[] onFrameNumber = null)
	{
		// Appends behind any pending clips without touching the current one, which only hands over
		// when it finishes.
		UpdateAnimationQueue(false, animationFlag, playType, frameOffset, maxLoopCount, onStart, onComplete, onFrame, onFrameNumber);
		Play();
	}
	public virtual void PlayAnimation(
		string animationFlag, 
		PlayType playType = UnimPlayer.PlayType.Loop,
		int frameOffset = 0,
		int maxLoopCount = -1,
		Action onStart = null,
		Action onComplete = null, 
		Action<int> onFrame = null,
		int[] onFrameNumber = null)
	{
		// Clears the queue and the current clip, so the new clip starts on the next Update; the
		// replaced clip's completion callbacks do not run.
		UpdateAnimationQueue(true, animationFlag, playType, frameOffset, maxLoopCount, onStart, onComplete, onFrame, onFrameNumber);
		Play();
	}
	private void UpdateAnimationQueue(
		bool clearQueue,
		string animationFlag, 
		PlayType playType = UnimPlayer.PlayType.Loop,
		int frameOffset = 0,
		int maxLoopCount = -1,
		Action onStart = null,
		Action onComplete = null,
		Action<int> onFrame = null,
		int[] onFrameNumber = null)
	{
		// An unknown flag is logged and ignored, leaving the queue as it was, though the calling
		// method still calls Play.
		if (!animationSequenceByAnimationFlag.ContainsKey(animationFlag))
		{
			Debug.LogError(animationFlag + " flag name does not exist in this animation.");
			return;
		}

		if (clearQueue) { ClearAnimationQueue(); }
		animationQueue.Enqueue(new PlayableAnimation(animationFlag, playType, frameOffset, maxLoopCount, onStart, onComplete, onFrame, onFrameNumber));
	}
	public bool GetDidLoop()
	{
		return didLoop;
	}
	public virtual void Play()
	{
		isPlaying = true;
	}
	public virtual void Stop()
	{
		isPlaying = false;
	}
	public virtual bool GetIsPlaying()
	{
		return isPlaying;
	}
	public virtual void ClearAnimationQueue()
	{
		animationQueue.Clear();
		// Nulling currentAnimation makes Update pop the next clip on its next playing pass.
		currentAnimation = null;
		loopCount = 0;
	}
	//Set frame rate of each frame. The real return frame rate is dependant on the objects update method.
	//By default update methods are proportionally lowered or higher based on system processing ability.
	public virtual void SetFrameRate(int frameRate)
	{
		// For example, 24 gives about 0.0417 seconds per frame.
		this.frameRateSeconds = 1.0f / frameRate;
	}
	public virtual AnimationFrameSequence GetAnimation (string animation) 
	{
		// Returns null for an unknown flag rather than throwing.
		if (animationSequenceByAnimationFlag.ContainsKey (animation))
			return animationSequenceByAnimationFlag [animation];
		return null;
	}
	//Retrieve the names of all availables flags in loaded unim animation.
	public List<string> GetAvailableAnimationFlagNames()
	{
		List<string> keyList = new List<string>();
		// The list includes the built-in _ALL_ and _NONE_ entries.
		foreach (string key in animationSequenceByAnimationFlag.Keys)
		{
			keyList.Add(key);
		}
		return keyList;
	}
	/// <summary>
	/// Change all individual sprite color values if substring exists in their sprite name.
	/// </summary>
	public void SetSpriteColorBySubstringSearch(Color newColor, string substring)
	{
		var spriteNames = this.ImageNames;
		for (int i = 0; i < spriteNames.Count; i++)
		{
			// Plain case-sensitive substring match, unlike FadeSpriteColors, which matches a regex
			// against lowercased names.
			if (spriteNames[i].Contains(substring))
			{
				this.SetIndividualSpriteColor(spriteNames[i], newColor);
			}
		}
	}
	public void FadeFillColor(Color startColor, Color endColor, float duration, float delay = 0f, bool isColorAdditive = false, 
		Action onComplete = null)
	{
		// Stops a running fill fade so two fades never write the fill colour in the same frame.
		if(co != null){ StopCoroutine (co); }
		co = StartCoroutine(ColorFadeCoroutine(startColor, endColor, duration, delay, isColorAdditive, onComplete));
	}
	private System.Collections.IEnumerator ColorFadeCoroutine(Color startColor, Color endColor, float duration, float delay = 0f, 
		bool isColorAdditive = false, Action onComplete = null)
	{
		if(delay > 0f){ yield return new WaitForSeconds (delay); }

		float colorFadeTime = 0f;
		// The blend factor is elapsed time over duration, so 0.25 s into a 1 s fade the colour is
		// a quarter of the way to endColor; a duration of zero or less skips straight to endColor.
		while (colorFadeTime < duration) 
		{
			SetAnimationFillColour(Color.Lerp (startColor, endColor, colorFadeTime / duration), isColorAdditive);
			yield return null;
			colorFadeTime += Time.deltaTime;
		}

		// The loop can exit with the factor below 1, so the end colour is set explicitly.
		SetAnimationFillColour(endColor, isColorAdditive);

		if (onComplete != null)
			onComplete ();

		yield return null;
	}
	/// <summary>
	/// Fade subset of sprites in the Unim animation.
	/// </summary>
	public void FadeSpriteColors(string regex, Color startColor, Color endColor, float duration, float delay = 0f, bool isColorAdditive = false)
	{
		if (iCo != null) { StopCoroutine(iCo); }
		iCo = StartCoroutine(IndividualSpriteColorFadeCoroutine(regex, startColor, endColor, duration, delay, isColorAdditive));
	}
	private System.Collections.IEnumerator IndividualSpriteColorFadeCoroutine(string regex, Color startColor, Color endColor, float duration, 
		float delay = 0f, bool isColorAdditive = false)
	{
		if (delay > 0f) { yield return new WaitForSeconds(delay); }

		/// Parse out valid sprite names.
		Regex match = new Regex(regex);
		List<string> allSprites = ImageNames;
		List<string> validSprites = new List<string>();
		for(var i = 0; i < allSprites.Count; i++)
		{
			// Names are lowercased before matching, so a pattern with capital letters may match
			// nothing; the set is chosen once, after the delay.
			if(match.IsMatch(allSprites[i].ToLower()))
			{
				validSprites.Add(allSprites[i]);
			}
		}

		float colorFadeTime = 0f;
		while (colorFadeTime < duration)
		{
			// Color fade all valid sprites.
			for (var i = 0; i < validSprites.Count; i++)
			{
				this.SetIndividualSpriteColor(validSprites[i], Color.Lerp(startColor, endColor, colorFadeTime / duration), isColorAdditive);
			}

			yield return null;
			colorFadeTime += Time.deltaTime;
		}

		// Set sprites to end color in the event the duration
		// While not required, it ensures the end color is definitely what it is set to.
		for (var i = 0; i < validSprites.Count; i++)
		{
			this.SetIndividualSpriteColor(validSprites[i], endColor, isColorAdditive);
		}

		yield return null;
	}
}
