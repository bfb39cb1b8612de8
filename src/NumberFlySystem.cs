/*
 * Keeps two lists of Text components, and FlyNumberText accepts a number but its body is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class NumberFlySystem : MonoBehaviour {

    List<Text> numberTxtDeadPool = new List<Text>();

    List<Text> numberTxtActivePool = new List<Text>();


    
    public void FlyNumberText(long number)
    {

    }

}
