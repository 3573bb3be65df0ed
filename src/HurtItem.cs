/*
 * Places a floating damage number in UI space. DamageValue jitters the world hit point and maps it
 * through the main and UI cameras. It then picks a number prefix or a label font from the color
 * and stamps the show time. Update compares that time with destroyTime to hand the item back
 * through m_DestroyHandle.
 */
using System;
using TwMap;
using UnityEngine;

public class HurtItem : MonoBehaviour
{
	public TUINumber txtNumber;

	public UILabel txtHurt;

	public UILabel mRed;

	public UILabel mYellow;

	/// <summary>
	/// Lifetime in milliseconds, since Update compares it with TotalMilliseconds.
	/// </summary>
	public float destroyTime;

	Color[] colors = { Color.red, Color.yellow, Color.blue, Color.green, Color.white };

	private Camera mainCamera = null;

	private Vector3 sourcePos;

	private Vector3 targetPos;

	private DateTime showTime;

	public Vector3 randomMin;
	public Vector3 randomMax;

	public Action<HurtItem> m_DestroyHandle;
	

	public void DamageValue(string strhurt, Vector3 hurtPoint, Color color, float hurtPointHeight = 2f, int fontSize = 32)
	{
		mainCamera = Camera.main;

        // Each axis is offset on its own within its min/max pair; with hurtPoint.x 1 and a range
        // of -0.5 to 0.5, x lands between 0.5 and 1.5.
        float x = hurtPoint.x + UnityEngine.Random.Range(randomMin.x, randomMax.x);
        float y = hurtPoint.y + UnityEngine.Random.Range(randomMin.y, randomMax.y);
        float z = hurtPoint.z + UnityEngine.Random.Range(randomMin.z, randomMax.z);

        this.transform.position = WorldToUI(new Vector3(x, y, z));

		if (txtNumber)
		{
			string name = string.Empty;
			// Yellow selects "nom_", red "baoji_" and any other color "w_" as the number prefix.
			if (color == Color.yellow)
			{
				name = "nom_";
			}
			else if (color == Color.red)
			{
				name = "baoji_";
			}
			else
			{
				name = "w_";
			}
			txtNumber.nName = name;
			txtNumber.value = strhurt;
		}
		else
		{
			txtHurt.color = Color.white;
			// Red takes mRed's font and stays white; otherwise mYellow's font is used with the
			// given tint if that label exists, else only the tint changes.
			if (color == Color.red)
			{
				txtHurt.bitmapFont = mRed.bitmapFont;
			}
			else if (mYellow)
			{
				txtHurt.bitmapFont = mYellow.bitmapFont;
				txtHurt.color = color;
			}
			else
			{
				txtHurt.color = color;
			}

			txtHurt.text = strhurt;
		}

		// mRed and mYellow serve only as font sources here, so they are hidden.
		if (mRed)
		{
			mRed.gameObject.SetActive(false);
		}

		if (mYellow)
		{
			mYellow.gameObject.SetActive(false);
		}


		targetPos = hurtPoint + new Vector3(0, hurtPointHeight, 0);

		sourcePos = hurtPoint;

		showTime = DateTime.Now;

	}



	void Update()
	{
        
		// Uses elapsed wall-clock time since DamageValue, not scaled game time.
		if ((DateTime.Now - showTime).TotalMilliseconds > destroyTime)
		{
            if (m_DestroyHandle != null)
            {
                m_DestroyHandle(this);
            }
			
		}
	}

	public Vector3 WorldToUI(Vector3 point)
	{
		// Projects to screen pixels with the main camera, then back into the UI camera's world
		// space; with no UI camera the result stays at the origin, and z is flattened to 0 either
		// way.
		Vector3 screenPoint = Camera.main.WorldToScreenPoint(point);

		Vector3 temp = Vector3.zero;
		if (UICamera.currentCamera != null)
		{
			temp = UICamera.currentCamera.ScreenToWorldPoint(screenPoint);
		}
		temp.z = 0f;
		return temp;
	}
}
