/*
 * Sets the scene up once, in Start, for either mobile or PC, depending on
 * FreeModeManager.Get_IsMobile(). It enables one list of objects and disables the other, sets
 * ViewActivator on the custom input source and moves one UI panel. It then hands the camera
 * controller the matching input-source object. Nothing here runs after Start, so the platform is
 * applied only once per scene load.
 */
using UnityEngine;

//============================================================================
public class MobileManager : MonoBehaviour
{
	public GameObject[] go_mobileOnly;
	public GameObject[] go_PCOnly;

	[Header ("=== Camera Rig ===")]
	public com.ootii.Cameras.CameraController cameraController;
	public GameObject inputSource_Mobile;
	public GameObject inputSource_PC;

	public RectTransform rect_currentItemPanel;
	public RectTransform rect_rightIconPanel;

	public com.ootii.Input.UnityInputSource_Custom unityInputSource_custom;

	private void Start ()
	{
		if (FreeModeManager.Get_IsMobile ()) {
			Debug.Log ("MobileManager : MOBILE");
			// An object is toggled only when its activeSelf differs from the target state. Every
			// array element must be assigned, because a null entry throws here.
			for (int i = 0; i < go_mobileOnly.Length; i++) {
				if (!go_mobileOnly [i].activeSelf) {
					go_mobileOnly [i].SetActive (true);
				}
			}
			for (int i = 0; i < go_PCOnly.Length; i++) {
				if (go_PCOnly [i].activeSelf) {
					go_PCOnly [i].SetActive (false);
				}
			}

			// ÂõûËª¢„ÅÆ„Éú„Çø„É≥ÊäëÊ≠¢ ‚Äª„Ç´„É°„É©ÊìçÁ∏¶(„Çπ„ÇØ„É™„ÉóÊñπÂºè)„ÅÆÂ†¥Âêà
			unityInputSource_custom.ViewActivator = 0;

			// Âè≥‰∏ã„ÅÆË∑ùÈõ¢ÂÜÖÂÆπÁâ©Ë°®Á§∫„ÇíÊ®™„Å´ÁßªÂãï
			rect_currentItemPanel.anchoredPosition = new Vector2 (310, 10);

			// The mobile branch moves only rect_currentItemPanel and the PC branch moves only
			// rect_rightIconPanel, so the other panel keeps its scene position.
			cameraController.InputSourceOwner = inputSource_Mobile;

		} else {
			Debug.Log ("MobileManager : PC");
			for (int i = 0; i < go_mobileOnly.Length; i++) {
				if (go_mobileOnly [i].activeSelf) {
					go_mobileOnly [i].SetActive (false);
				}
			}
			for (int i = 0; i < go_PCOnly.Length; i++) {
				if (!go_PCOnly [i].activeSelf) {
					go_PCOnly [i].SetActive (true);
				}
			}

			// Âè≥‰∏ã„ÅÆ„Ç¢„Ç§„Ç≥„É≥‰∏ÄÊã¨Ë°®Á§∫„ÇíÁ∏¶„Å´ÁßªÂãï
			rect_rightIconPanel.anchoredPosition = new Vector2 (0, -220);

			// ÂõûËª¢„ÅÆ„Éú„Çø„É≥ÊäëÊ≠¢ ‚Äª„Ç´„É°„É©ÊìçÁ∏¶(„Çπ„ÇØ„É™„ÉóÊñπÂºè)„ÅÆÂ†¥Âêà
			unityInputSource_custom.ViewActivator = 2;

			// The PC branch mirrors the mobile one: the same two object lists are set the other
			// way round, and InputSourceOwner gets the PC source object.
			cameraController.InputSourceOwner = inputSource_PC;
		}
	}


}
