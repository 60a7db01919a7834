using DG;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MissionAnimation : MonoBehaviour 
{    
	// Use this for initialization
	void Start () 
    {
        
    }
    	
	// Update is called once per frame
	void Update () 
    {
		
	}	  
}
