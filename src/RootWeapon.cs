/*
 * Plays the weapon-switch animation and sound and marks the switch as in progress: ChangeWeapon
 * sets change_weapon, and it stays true until OnWeaponChangeEnd clears it.
 */
using UnityEngine;

public class RootWeapon : MonoBehaviour 
{
    public bool change_weapon;

    public AudioClip weapon_switch_sound;

    Animator animator;
    AudioSource audio_source;

    void Awake()
    {
        animator = GetComponent<Animator>();
        audio_source = GetComponent<AudioSource>();
    }

	void Update()
    {
		
	}

    public void ChangeWeapon()
    {
        change_weapon = true;
        animator.SetTrigger("ChangeWeapon");
        audio_source.PlayOneShot(weapon_switch_sound);
    }

    void OnWeaponChangeEnd()
    {
        change_weapon = false;
    }
}
