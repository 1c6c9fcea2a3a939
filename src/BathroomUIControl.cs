/*
 * Plays a character's refusal reaction and the water splashes that follow it, each time gameData
 * raises playRefuseAni. onPlayRefuseAni blocks clicks on the scene manager, gives the character's
 * Animator a random value and starts AddImage. AddImage rebuilds four splash objects under
 * "Waters", each with its own copied texture, then waits, plays a particle effect, grows the
 * splashes one at a time and slides the hand UI in. reactionReady and click.noClick go false when
 * a reaction starts and true only at the end of AddImage, so a refusal that arrives during the
 * sequence is dropped, not queued.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class BathroomUIControl : GameView
{

	private Image image1;
	private Image image2;
	private Image image3;
	private Image image4;
	/// <summary>
	/// After AddImage these hold the writable copies, not the loaded textures, so the next refusal
	/// can destroy them.
	/// </summary>
	private Texture2D imageColor1;
	private Texture2D imageColor2;
	private Texture2D imageColor3;
	private Texture2D imageColor4;
	public GameObject UIRight;
	public GameObject UIHand;
	public Image shua;
	public GameBathroomSceneManager click;
	/// <summary>
	/// From Random.value, so in the range 0 to 1 inclusive; it is used both as the Animator's "RCT"
	/// float and to choose the first delay in AddImage.
	/// </summary>
	private float reactionValue;
	private bool reactionReady = true;

	[Inject]
	public TabTale.Zenmenia.GameData gameData { get; set; }
	
	protected override void OnRegister()
	{
		// Paired with the RemoveListener in OnUnRegister, so the handler is not left attached
		// after unregistering.
		gameData.playRefuseAni.AddListener(onPlayRefuseAni);
	}
	
	protected override void OnUnRegister()
	{
		gameData.playRefuseAni.RemoveListener(onPlayRefuseAni);
	}

	void onPlayRefuseAni(string name)
	{
		if (reactionReady)
		{
			reactionReady = false;
			// Restored only at the end of AddImage, so clicks on the scene stay blocked for the
			// whole reaction.
			click.noClick = false;
			reactionValue = UnityEngine.Random.value;
			// Set before Play, and the same value later selects the first delay in AddImage.
			GameObject.Find("bathCharacter").GetComponent<Animator>().SetFloat("RCT", reactionValue);
			// Normalized time 0 on layer 0 restarts the state from its beginning even if it is
			// already playing.
			GameObject.Find("bathCharacter").GetComponent<Animator>().Play(name, 0, 0f);
			LeanTween.moveLocalX(UIRight, 70f, 0.1f);
			StartCoroutine(AddImage());
		}
	}

	
	/// <summary>
	/// With reactionValue at 0.7, the last splash starts 2.5 + 1.6 + 0.5 + 0.4 + 0.4 = 5.4 s after the
	/// call.
	/// </summary>
	IEnumerator  AddImage()
	{
		// The splashes of the last refusal go, with the textures and sprites made for them, before
		// new ones are made.
		if (image1 != null)
		{
			// All four images are assigned together below, so a non-null image1 stands for the
			// whole set.
			foreach (Image old in new Image[] { image1, image2, image3, image4 })
			{
				Destroy(old.sprite.texture);
				Destroy(old.sprite);
			}
			foreach (Transform old in GameObject.Find("Waters").transform)
			{
				Destroy(old.gameObject);
			}
		}
		GameObject water1 = Instantiate(Resources.Load("image1") as  GameObject);
		GameObject water2 = Instantiate(Resources.Load("image2") as  GameObject);
		GameObject water3 = Instantiate(Resources.Load("image3") as  GameObject);
		GameObject water4 = Instantiate(Resources.Load("image4") as  GameObject);
		GameObject watersParent = GameObject.Find("Waters");
		water1.transform.SetParent(watersParent.transform);
		water2.transform.SetParent(watersParent.transform);
		water3.transform.SetParent(watersParent.transform);
		water4.transform.SetParent(watersParent.transform);
		water1.transform.localPosition = Vector3.zero;
		water2.transform.localPosition = Vector3.zero;
		water3.transform.localPosition = Vector3.zero;
		water4.transform.localPosition = Vector3.zero;
		// Zero scale hides each splash until its tween grows it to full size.
		water1.transform.localScale = Vector3.zero;
		water2.transform.localScale = Vector3.zero;
		water3.transform.localScale = Vector3.zero;
		water4.transform.localScale = Vector3.zero;
		image1 = water1.transform.GetComponentInChildren<Image>();
		image2 = water2.transform.GetComponentInChildren<Image>();
		image3 = water3.transform.GetComponentInChildren<Image>();
		image4 = water4.transform.GetComponentInChildren<Image>();
		// The cast needs each prefab's mainTexture to be a Texture2D, and GetPixels below needs
		// that texture to be readable.
		imageColor1 = (Texture2D) image1.mainTexture;
		imageColor2 = (Texture2D) image2.mainTexture;
		imageColor3 = (Texture2D) image3.mainTexture;
		imageColor4 = (Texture2D) image4.mainTexture;
		// Each sprite gets a fresh ARGB32 copy with no mipmaps, so destroying it on the next
		// refusal leaves the loaded asset untouched.
		Texture2D newImage1 = new Texture2D(imageColor1.width, imageColor1.height,TextureFormat.ARGB32, false);
		Texture2D newImage2 = new Texture2D(imageColor2.width, imageColor2.height,TextureFormat.ARGB32, false);
		Texture2D newImage3 = new Texture2D(imageColor3.width, imageColor3.height,TextureFormat.ARGB32, false);
		Texture2D newImage4 = new Texture2D(imageColor4.width, imageColor4.height,TextureFormat.ARGB32, false);
		newImage1.SetPixels(imageColor1.GetPixels());
		newImage1.Apply();
		newImage2.SetPixels(imageColor2.GetPixels());
		newImage2.Apply();
		newImage3.SetPixels(imageColor3.GetPixels());
		newImage3.Apply();
		newImage4.SetPixels(imageColor4.GetPixels());
		newImage4.Apply();
		imageColor1 = newImage1;
		imageColor2 = newImage2;
		imageColor3 = newImage3;
		imageColor4 = newImage4;
		// The rectangles are fixed sizes, so image1's texture must be at least 355 by 322 pixels
		// and image3's at least 421 by 417; the pivot is the centre.
		image1.sprite = Sprite.Create(imageColor1,new Rect(0, 0, 355, 322), new Vector2(0.5f, 0.5f));
		image2.sprite = Sprite.Create(imageColor2,new Rect(0, 0, 203, 311), new Vector2(0.5f, 0.5f));
		image3.sprite = Sprite.Create(imageColor3,new Rect(0, 0, 421, 417), new Vector2(0.5f, 0.5f));
		image4.sprite = Sprite.Create(imageColor4,new Rect(0, 0, 203, 311), new Vector2(0.5f, 0.5f));
		// The test is strict: 0.7 waits 2.5 s, while 0.5 and 0.3 wait 1.5 s.
		if (reactionValue >0.5f)
		{
			yield return new WaitForSeconds(2.5f);
		}
		else
		{
			yield return new WaitForSeconds(1.5f);
		}
		GameObject.Find("laber").GetComponent<ParticleSystem>().Play();
		yield return new WaitForSeconds(1.6f);
		// Each grow takes 0.2 s, shorter than the 0.4 to 0.5 s gaps, so each splash is full size
		// before the next one starts.
		LeanTween.scale(water1, Vector3.one,0.2f);
		yield return new WaitForSeconds(0.5f);
		LeanTween.scale(water2, Vector3.one, 0.2f);
		yield return new WaitForSeconds(0.4f);
		LeanTween.scale(water3, Vector3.one, 0.2f);
		yield return new WaitForSeconds(0.4f);
		LeanTween.scale(water4, Vector3.one, 0.2f);
		shua.enabled = true;
		UIHand.transform.FindChild("Image").gameObject.SetActive(true);
		LeanTween.moveLocalX(UIHand, -74f, 1f);
		// Input reopens while the last splash is still growing and the 1 s hand slide is still
		// running.
		reactionReady = true;
		click.noClick = true;
	}
}
