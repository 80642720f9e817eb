using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

namespace SpaceFly.GameController
{
    /// <summary>
    /// Manages screen overlays and effect audio tied to time scale. Start records the current time
    /// scale, hides the health text and clears _stopInteraction. SetEnabled and FadingWithLowHealth
    /// set that flag. UpdateEffectsPitch copies Time.timeScale into the mixer parameter
    /// "EffectPitch", so 0.5 time gives 0.5 pitch. SmoothDark fades the slow-motion overlay to 0.3
    /// alpha over 0.3 s.
    /// </summary>
    public class SlowMotionController : MonoBehaviour {

	    [SerializeField]
	    private SpriteRenderer fadeSlowMotion;

	    [SerializeField]
	    private GameObject shipHealthIndicatorText;
	    [SerializeField]
	    private AudioMixer mainMixer;
	    
	    private float originTimeScale;
	    private bool isScreenTouched = false;
	    private bool fadeReset = false;

		[SerializeField]
		private Image lowHealthImage;

	    private bool _stopInteraction = false;
	    
        void Start ()
        {
	        originTimeScale = Time.timeScale;
	        
	        shipHealthIndicatorText.SetActive(false);
	        
	        _stopInteraction = false;
        }

        public void UpdateEffectsPitch()
        {
	        mainMixer.SetFloat("EffectPitch", Time.timeScale);
        }

	    public void SetEnabled(bool isEnabled)
	    {
		    _stopInteraction = !isEnabled;
	    }

	    /// <summary>
	    /// Blocks interaction, then shows the low-health image from fully transparent, so the fade
	    /// always starts from zero.
	    /// </summary>
	    public void FadingWithLowHealth()
	    {
		    _stopInteraction = true;
			var alphaColor = lowHealthImage.color;
			alphaColor.a = 0;
		    lowHealthImage.color = alphaColor;
		    lowHealthImage.gameObject.SetActive(true);
		    // The image fades to 0.7 alpha over 0.3 s.
		    lowHealthImage.DOFade(0.7f, 0.3f);
	    }

	    public void SmoothDark()
	    {
		    fadeSlowMotion.DOFade (0.3f, 0.3f);
	    }

    }
}
