/*
 * Plays a frame animation on a UISprite by cycling through the atlas sprites whose names start
 * with m_SpriteName. Update steps every m_Interval milliseconds of wall-clock time. With m_Repeat
 * the frames bounce between the ends. Otherwise Refresh wraps to the first frame, and a nonzero
 * m_LoopInterval hides the sprite for that many milliseconds first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class NGUIFrameAnim: MonoBehaviour
{
	public string m_SpriteName;
	public float m_Interval;
	public bool m_Repeat;
	public float m_LoopInterval=0;

	private bool m_LoopFinsh = false;
	private float m_LoopTime = 0;

	private int m_CurrIndex;
	private DateTime m_LastFrameTime;

	private UISprite m_Sprite;
	private bool m_Reverse=false;

	protected List<string> m_SpriteNames = new List<string>();
	public void Awake()
	{
		this.m_Sprite=this.GetComponent<UISprite>();
		RebuildSpriteList();
	}
	// Use this for initialization
	void Start () 
    {
		this.m_LastFrameTime=DateTime.Now;
		this.m_CurrIndex=0;
		m_Reverse=false;
		Refresh();
	}

	private void Refresh()
	{
		if(m_Sprite && m_SpriteNames.Count > 0)
		{
			// Past the end: with m_Repeat the cycle plays back in reverse from the last frame,
			// otherwise it restarts at frame 0.
			if(m_CurrIndex>=m_SpriteNames.Count)
			{
				if(m_Repeat)
				{
					m_Reverse =true;
					m_CurrIndex=m_SpriteNames.Count-1;
				}
				else
				{
					m_CurrIndex=0;
				}
				
                if(m_LoopInterval != 0)
                {
                    m_LoopFinsh = true;
                    m_LoopTime = 0;
                    // A fully transparent color hides the sprite during the pause; Update restores
                    // opaque white afterwards, replacing any other tint.
                    m_Sprite.color= new Color(0, 0, 0, 0);
                }
				
			}
			if(m_CurrIndex<0)m_CurrIndex=0;
			m_Sprite.spriteName=m_SpriteNames[m_CurrIndex];
		}
	}

	public void RebuildSpriteList()
	{
		if(m_Sprite==null)m_Sprite = GetComponent<UISprite>();
		m_SpriteNames.Clear();

		if (m_Sprite != null && m_Sprite.atlas != null)
		{
			List<UISpriteData> sprites = m_Sprite.atlas.spriteList;

			for (int i = 0, imax = sprites.Count; i < imax; ++i)
			{
				UISpriteData sprite = sprites[i];
				// An empty m_SpriteName takes every sprite in the atlas.
				if (string.IsNullOrEmpty(m_SpriteName) || sprite.name.StartsWith(m_SpriteName))
				{
					m_SpriteNames.Add(sprite.name);
				}
			}
			// Sorting is by string, so "a10" comes before "a2"; frame numbers need equal width to
			// play in order.
			m_SpriteNames.Sort();
		}
	}
	// Update is called once per frame
	public void Update () 
    {
        if (m_LoopFinsh)
        {
            m_LoopTime += Time.deltaTime;

            // The pause is measured in scaled game time, while frames advance by wall-clock time.
            if (m_LoopTime * 1000 < m_LoopInterval)
            {
                return;
            }

            m_LoopFinsh = false;
            m_Sprite.color = new Color(1, 1, 1, 1);
			// -1 so the next step lands on frame 0.
			m_CurrIndex = -1;
        }
		if((DateTime.Now-m_LastFrameTime).TotalMilliseconds>m_Interval)
		{
			this.m_CurrIndex += m_Reverse?-1:1;
			if(m_Repeat)
			{
				// Bouncing with four frames gives 0,1,2,3,2,1,0,1…; stepping past an end moves
				// back two and flips direction.
				if(m_CurrIndex>=m_SpriteNames.Count)
				{
					m_CurrIndex-=2;
					m_Reverse=true;
				}
				else if(m_CurrIndex<0)
				{
					m_CurrIndex+=2;
					m_Reverse=false;
				}
			}
			this.m_LastFrameTime=DateTime.Now;
			this.Refresh();
		}
	}
}
