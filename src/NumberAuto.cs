/*
 * Writes a plate string onto TextMeshPro labels. Characters 0 to 5 go to every numbers label, and
 * characters 6 to 10 go to every countryregions label with a line break after the first two.
 */
using UnityEngine;
using TMPro;

public class NumberAuto : MonoBehaviour {
	public TextMeshPro[] numbers, countryregions;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void setup(string num){
		
		string numbers_Str = string.Empty + num[0] + num[1] + num[2] + num[3] + num[4] + num[5]; 
		for(int i = 0; i < numbers.Length; i++){
			numbers[i].text = numbers_Str;
		}
		numbers_Str = string.Empty + num[6] + num[7] + "<br>" + num[8]+ num[9] + num[10]; 
		for(int i = 0; i < countryregions.Length; i++){
			countryregions[i].text = numbers_Str;
		}
	}
}
