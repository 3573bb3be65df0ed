using UnityEngine;

/// <summary>
/// The enum of animation or tween
/// </summary>
namespace AnimationOrTween {
	/// <summary>
	/// Direction the tween will play.
	/// </summary>

	public enum Direction : int{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
	
	/// <summary>
	/// What action to take when the playback finished.
	/// </summary>
	
	public enum DisableCondition {
		/// <summary>
		/// Values match Direction's, so -1 and 1 pair with Reverse and Forward; keep both enums in
		/// step.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
	
	/// <summary>
	/// Whether the tweening is enabled or disabled when playback begins.
	/// </summary>
	
	public enum EnableCondition {
		DoNothing,
		EnableThenPlay,
		IgnoreDisabledState,
	}
}
