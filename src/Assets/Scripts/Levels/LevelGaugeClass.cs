/*
 * Shows a level number and an XP progress gauge for a GeneticsClass object. Assigning genetics
 * calls UpdateTextAndGaugeValue, which calls Initialise on first use to find the child Gauge and
 * one or two Text fields. With no delay set through UpdateAfter, the gauge jumps straight to the
 * progress value. With a delay, the gauge drops to zero and a coroutine eases it up to the target
 * once the delay has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelGaugeClass : MonoBehaviour
{
    private Gauge _gauge;
    private Text _title;
    private Text _number;
    private GeneticsClass _genetics;
    
    private float _targetGaugeValue;
    private float _updateDelay;
    
    public void Initialise()
    {
        _gauge = gameObject.GetComponentInChildren<Gauge>(true);
    
        Text[] textComponents = this.GetComponentsInChildren<Text>(true);
        
        // One Text means there is only a number field. With two, the one named "LevelText" becomes
        // the localised title and the other shows the number.
        if (textComponents.Length == 1)
        {
            _number = textComponents[0];
            _title = null;
        }
        else if (textComponents.Length == 2)
        {
            _title = (textComponents[0].name == "LevelText") ? textComponents[0] : textComponents[1];
            _number = (textComponents[0].name == "LevelText") ? textComponents[1] : textComponents[0];
            _title.text = lib.locale.Loc.TU("LEVEL", "IDS_LEVEL");
        }
        else
        {
            throw (new System.Exception("Did not find the expected 1 or 2 Text Fields in this gameObject!"));
        }
   
        
    }

    public GeneticsClass genetics 
    {
        set 
        {
            _genetics = value;
            UpdateTextAndGaugeValue ();
        }
        get 
        {
            return _genetics;
        }
    }
    
    public void UpdateTextAndGaugeValue ()
    {
        // Initialise runs here when genetics is assigned before anyone has called it. If no Gauge
        // child exists, this check repeats on every call.
        if (_gauge == null)
        {
            Initialise();
        }
        
        if (_genetics != null)
        {
            if (_number != null)
            {
                _number.text = _genetics.Level.ToString();
            }
            
            if (_gauge != null)
            {
                // UpdateAfter defaults to zero, so the gauge is set instantly unless a delay was
                // given.
                if (_updateDelay == 0)
                {
                    _gauge.Value = _genetics.xpProgressToNextLevel;
                }
                else
                {
                    _targetGaugeValue = _genetics.xpProgressToNextLevel;
                    // Starting from zero lets the animation loop run, since it continues only
                    // while the value is below the target.
                    _gauge.Value = 0f;   
                    
                    StartCoroutine(AnimateGauge());   
                }
            }
        }
        else
        {
            if (_number != null)
            {
                _number.text = "";
            }
            
            if (_gauge != null)
            {
                _gauge.Value = 0;
            }
            _targetGaugeValue = 0;
        }
        
    }    
    
    
    private IEnumerator AnimateGauge() 
    {
	    float currentTime = 0f;
	    yield return new WaitForSeconds (_updateDelay);
	    while (_gauge.Value < _targetGaugeValue) 
        {
		    // The fourth argument grows with the target: 0.3 at target 0, 0.65 at target 0.5 and
		    // 1.0 at target 1. The loop ends only once Transition brings the value up to the
		    // target.
		    _gauge.Value = lib.utils.Common.Transition (currentTime, 0f, _targetGaugeValue, _targetGaugeValue*0.7f + 0.3f, lib.utils.Common.Transitions.EASE_OUT);
		    currentTime = currentTime + Time.deltaTime;
			yield return new WaitForSeconds (Time.deltaTime);
	    }
    }
    
    /// <summary>
    /// This is write-only, and it has to be set before genetics is assigned for the delay to take
    /// effect.
    /// </summary>
    public float UpdateAfter
    {
        set
        {
            _updateDelay = value;
        }
    }
    
}
