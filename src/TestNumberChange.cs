/*
 * Counts a label up from startNumber + 1 to a random target over `time` seconds. The progress is
 * eased by rate^power, so the count starts slowly and speeds up. StartAnim resets the state and is
 * ignored while a count is running. Update advances the count each frame, and OnGUI offers a
 * restart once the count stops.
 */
using UnityEngine;

public class TestNumberChange : MonoBehaviour {

	public TUILabel label;

	public int startNumber;
	public int number;
	float timeTotal;
	bool start;

	float lastNumber;
	float currNumber;

	public float power = 3;
	public float time = 2;

	// Use this for initialization
	void Start () {
		StartAnim();
	}

	void StartAnim()
	{
		if (start) return;

		start = true;
		timeTotal = 0;

		// With integer bounds the maximum is excluded, so this is always 0.
		startNumber = UnityEngine.Random.Range(0, 1);
		number = UnityEngine.Random.Range(startNumber, startNumber + 522220);
		currNumber = startNumber + 1;
		label.text = currNumber.ToString();
	}
	
	// Update is called once per frame
	void Update () {
		if (start)
		{
			timeTotal += Time.deltaTime;
			float rate = timeTotal / time;
			if (rate >= 1)
			{
				start = false;
				rate = 1;
			}
			else
			{
				float newrate = Mathf.Pow(rate , power);
				Debug.Log(rate + "  " + newrate);
				rate = newrate;
			}
			int num = (int)(rate * number);
			// If the eased target moved less than one unit, or the display already reached it,
			// step by one so the count keeps rising. For example, with power 3, time 2 and number
			// 1000, one second in gives 125.
			if (Mathf.Abs(lastNumber - num) < 1 || currNumber >= num)
			{
				currNumber++;
			}
			else
			{
				currNumber = num;
			}
			lastNumber = num;

			if (currNumber >= number)
			{
				currNumber = number;
				start = false;
			}
			label.text = currNumber.ToString();
		}
	}

	void OnGUI()
	{
		if (!start)
		{
			if (GUI.Button(new Rect(20, 20, 200, 200), "重新开始"))
			{
				StartAnim();
			}
		}


	}
}
