/*
 * Animates a coin-reward furball. It re-sorts by height every frame, shows the reward with a
 * sprite that depends on its size, and destroys itself with a coin sound when its animation ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class Poop : MonoBehaviour 
{
    public Sprite[] furBalls;
    public SpriteRenderer currentFurball;
    public Text coinText;
    public Text coinTextShadow;

    private Vector3 currVelocity;
    private Vector3 targetPos;

	// Use this for initialization
	void Start () 
    {
        SoundManager.PlaySound(SoundEventType.Vomits, SoundLayer.Main);   
	}
	
	// Update is called once per frame
	void Update () 
    {
        currentFurball.renderer.sortingOrder = -(Mathf.FloorToInt(transform.localPosition.y * 1000));
	}

    public void DestroyOnAnimationEnd()
    {
        SoundManager.PlaySound(SoundEventType.CoinGet, SoundLayer.Main);    
        Destroy(this.gameObject);
    }

    public void SetCoinValue(int value)
    {
        coinText.text = ("+" + value);
        coinTextShadow.text = coinText.text;

        // The sprite is chosen by order of magnitude, so 5 gives index 0 and 250 gives 2. Values
        // beyond the array keep the current sprite.
        int item = (int)Mathf.Log10(value);
        if (item < furBalls.Length)
        {
            currentFurball.sprite = furBalls[item];
        }
    }
}
