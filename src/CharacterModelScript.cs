/*
 * Switches the parts of a character model on and off. Each public Show method sets one child
 * object, assigned in the inspector, active or inactive. HideAllKomono clears every hand prop in
 * one call. The class keeps no state besides those references, so the last call for an object
 * decides whether it shows.
 */
using UnityEngine;

/// <summary>
/// On the character model prefab: the weapon, the hand props (komono) and the accessories it can
/// show.
/// </summary>
public class CharacterModelScript : MonoBehaviour
{
	[Header("=== Weapon ===")]
	public GameObject go_weapon;

	[Header("=== Komono ===")]
	public GameObject go_sake;
	public GameObject go_sinbun_01;
	public GameObject go_sinbun_02;
	public GameObject go_gameBoy_01;
	public GameObject go_gameBoy_02;
	public GameObject go_famicom;
	public GameObject go_pillow_airGuitar;
	public GameObject go_guitar;

	[Header("=== Accessory ===")]
	public GameObject go_ribbon_red;
	public GameObject go_ribbon_green;
	public GameObject go_gyakuZubon;
	public GameObject go_pappy;
	public GameObject go_kinokoRed;
	public GameObject go_kinokoGreen;

	/// <summary>
	/// Every go_ field must be assigned on the prefab, since each Show method calls SetActive on
	/// its field directly and an unassigned reference throws.
	/// </summary>
	public void ShowWeapon(bool flag) { go_weapon.SetActive(flag); }

	public void ShowSake(bool flag) { go_sake.SetActive(flag); }
	public void ShowSinbun_01(bool flag) { go_sinbun_01.SetActive(flag); }
	public void ShowSinbun_02(bool flag) { go_sinbun_02.SetActive(flag); }
	public void ShowGameBoy_01(bool flag) { go_gameBoy_01.SetActive(flag); }
	public void ShowGameBoy_02(bool flag) { go_gameBoy_02.SetActive(flag); }
	public void ShowFamicom(bool flag) { go_famicom.SetActive(flag); }
	public void Show_Pillow_AirGuitar(bool flag) { go_pillow_airGuitar.SetActive(flag); }
	public void Show_Guitar(bool flag) { go_guitar.SetActive(flag); }

	public void ShowRibbon_Red(bool flag) { go_ribbon_red.SetActive(flag); }
	public void ShowRibbon_Green(bool flag) { go_ribbon_green.SetActive(flag); }
	public void ShowRibbon_GyakuZubon(bool flag) { go_gyakuZubon.SetActive(flag); }
	public void ShowRibbon_Pappy(bool flag) { go_pappy.SetActive(flag); }
	public void ShowRibbon_KinokoRed(bool flag) { go_kinokoRed.SetActive(flag); }
	public void ShowRibbon_KinokoGreen(bool flag) { go_kinokoGreen.SetActive(flag); }

	/// <summary>
	/// Hides the hand props only; the weapon and the accessories stay as they are.
	/// </summary>
	public void HideAllKomono()
	{
		// The eight calls match the eight Komono fields; a hand prop added later needs its own
		// line here, or it stays shown.
		ShowSake(false);
		ShowSinbun_01(false);
		ShowSinbun_02(false);
		ShowGameBoy_01(false);
		ShowGameBoy_02(false);
		ShowFamicom(false);
		Show_Pillow_AirGuitar(false);
		Show_Guitar(false);
	}
}
