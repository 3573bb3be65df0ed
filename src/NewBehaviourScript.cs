/*
 * Inspects the Animator on layer 0. Start reads current and next state and clip info, and Update
 * reads them again every frame. Pressing K plays the "Attack" state. Pressing P logs each clip the
 * controller references with its name, frame count, frame rate and length.
 */
using UnityEngine; 

public class NewBehaviourScript : MonoBehaviour {

	public GameObject obj;
	
	public Animator m_Anim; 

	void Start () { 
		
		AnimatorStateInfo currentState = m_Anim.GetCurrentAnimatorStateInfo(0);

		AnimatorClipInfo[] nextClipinfo = m_Anim.GetNextAnimatorClipInfo(0);

		AnimatorClipInfo[] currClipinfo = m_Anim.GetCurrentAnimatorClipInfo(0);

		Debug.Log("start");

		currentState = m_Anim.GetNextAnimatorStateInfo(0);

		nextClipinfo = m_Anim.GetNextAnimatorClipInfo(0);

		currClipinfo = m_Anim.GetCurrentAnimatorClipInfo(0);

		string filename = string.Empty;
	} 

	void Update() {
		
		if (Input.GetKeyUp(KeyCode.K))
		{
			m_Anim.Play("Attack");

			Debug.Log("change_____________________________");
		}

		if (Input.GetKeyUp(KeyCode.P))
		{
			Animator animator= obj.GetComponent<Animator>();
			//赋值AnimatorController组件给animatorController这个遍历
			RuntimeAnimatorController ac = m_Anim.runtimeAnimatorController;

			float durationTime; //持续时间
			// Loops over every clip the controller references, not just the clips of the playing
			// state.
			for (int i = 0; i < ac.animationClips.Length; i ++) 
			{ 
				AnimationClip clip = ac.animationClips[i]; 
				if (ac.animationClips[i].name == "AnimationName") 
				{ 
					durationTime = ac.animationClips[i].length; 
				}
				
				// Frame count is frame rate times length, rounded down; for example, 30 fps and
				// 1.5 s give 45.
				double num = System.Math.Floor(clip.frameRate * clip.length);

				Debug.Log("________clip" + i + ":  name:" + clip.name + " frame:" + num + " " + clip.frameRate + " " + clip.length);
			}
		}


		AnimatorStateInfo currentState = m_Anim.GetCurrentAnimatorStateInfo(0);

		AnimatorClipInfo[] nextClipinfo = m_Anim.GetNextAnimatorClipInfo(0);

		AnimatorClipInfo[] currClipinfo = m_Anim.GetCurrentAnimatorClipInfo(0);
	}
} 
