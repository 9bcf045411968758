/*
 * Plays a jump animation on m_Player and moves it forward and sharply downward for 40 frames. Then
 * it makes blackBack opaque and loads the scene that SysData.GetNextScene returns. Start first
 * resets the overlay and the skybox exposure.
 */
using UnityEngine;
using System.Collections;

public class LoadScene : MonoBehaviour {
	Skybox skybox;
    [SerializeField]
	GameObject m_Player;
    [SerializeField]
    UISprite blackBack;
	// Use this for initialization
	void Start () 
    {
        blackBack.alpha = 0;
		skybox = GetComponent<Skybox>();
		skybox.material.SetFloat("_Exposure", 1f);
		StartCoroutine(PlayerJump());
	}

	IEnumerator PlayerJump()
	{
		m_Player.GetComponent<Animation>().Play("Jump");
		int movetime = 40;
		while (movetime > 0)
		{
			yield return 0;
			m_Player.transform.position += m_Player.transform.forward * 4f * Time.deltaTime;
			m_Player.transform.position += Vector3.down * 60f * Time.deltaTime;
			movetime--;
		}
        blackBack.alpha = 1;
        this.gameObject.LoadScene(SysData.GetNextScene()); //直接导入关卡
    }
}
