using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FadeBoiler : AbstractMonoBehaviour
{
	[Tooltip("Forward = Frames will play in order, Random = Frames will play in random order")]
	public Mode                 mode;
	public float                fadeTime        = 1f;
	public float                delayTime;
	public int                  frontSortingLayer   = 100;
	public int                  backSortingLayer    = 0;
	
	private SpriteRenderer[]    _frames;
	private int                 _index;
	
	public enum Mode { Forward, Random }


	
	// Called on Awake
	protected override void Awake()
	{
		base.Awake();

		// Add the children to the master frame list
		List<SpriteRenderer> frames = new List<SpriteRenderer>();
		
		foreach(SpriteRenderer fr in this.GetComponentsInChildren<SpriteRenderer>())
		    frames.Add(fr);
		
		_frames = frames.ToArray();
	}
	
	
	// Called when the script object is set active
	protected override void OnEnable()
	{
		base.OnEnable();
		
		// Run
	    this.StartCoroutine(this.coroutine_Boil());
	}
	
	
	// Called when the script object is disabled
	protected override void OnDisable()
	{
		base.OnDisable();
		
		this.StopAllCoroutines();
	}
	
	
	// Boils between frames depending on the mode the boiler is in
	private IEnumerator coroutine_Boil()
	{
		// Hide all frames to begin with
	    int i;
	    
	    foreach (SpriteRenderer fr in _frames)
			fr.enabled = false;

	    // Run forever
	    while (true)
	    {
		    // Determine what to do based on the mode
		    switch (mode)
		    {
			    // Forward
			    case Mode.Forward:

				    // Loop through the frames
				    for (i = 0; i < _frames.Length; i++)
				    {
					    // Update the current index
					    _index = i;
					    
					    // Fade the current frames to the next
					    yield return this.coroutine_FadeFrames(_frames[Mod(i - 1, _frames.Length)], _frames[i], this.fadeTime);
					    
					    // Wait for some time
					    yield return this.WaitForSeconds(this.delayTime);
				    }

				    // Wait a frame when there is nothing to play
				    if (_frames.Length == 0)
					    yield return null;

				    break;
			    
			    // Random
			    case Mode.Random:

				    if (_frames.Length < 2)
				    {
					    Debug.LogWarning("[Boiler] Boiler must contain at least two frames");
				    }
				    else
				    {
					    // Choose a random frame that isn't this frame
					    for (i = _index; i == _index; i = UnityEngine.Random.Range(0, _frames.Length))
					    	continue;

					    // Fade the frames
					    yield return this.coroutine_FadeFrames(_frames[_index], _frames[i], this.fadeTime);
					    
					    // Update the current index
					    _index = i;
				    }
				    
				    // Wait for some time
				    yield return this.WaitForSeconds(this.delayTime);
				    
				    break;
			    
			    // Else
			    default:
				    Debug.LogWarning("[Boiler] Mode." + mode + " has not yet been configured");
				    break;
		    }
	    }
	}
	
	
	// Fades between two frames
	private IEnumerator coroutine_FadeFrames(SpriteRenderer outFrame, SpriteRenderer inFrame, float time)
	{
		// A lone frame that is already shown has nothing to fade to
		if (outFrame == inFrame && inFrame.enabled)
		{
			yield return null;
			yield break;
		}

		// Render the frames immediately
		outFrame.sortingOrder = this.backSortingLayer;
		inFrame.sortingOrder = this.frontSortingLayer;
		inFrame.enabled = true;
		
		// Keep track of how much time has elapsed
		float                   startTime       = Time.time,
		                        endTime         = startTime + time;

		// Wait for the transition to end
		while (Time.time < endTime)
		{
			// Our transition values
			float                   t               = Mathf.InverseLerp(startTime, endTime, Time.time);
	
			// Lerp in the frame's opacity
			inFrame.color = inFrame.color.ToAlpha(t);
			
			// Wait for next frame
			yield return null;
		}

		// Skip to the end
		inFrame.color = inFrame.color.ToOpaque();
		
		// Hide the frame that faded out
		if (outFrame != inFrame)
			outFrame.enabled = false;
	}
	
	
	// Whether or not the object is paused
	public bool IsPaused
	{
		get;
		set;
	}
	
	
	// Wraps x by m
	private static int Mod(int x, int m)
	{
		return (x % m + m) % m;
	}
}
