/*
 * Places a marker for another player's score in the level. SetupAvatar fills in its picture, name
 * and distance and positions it by the score, and Update keeps its root at the player's height
 * until the player passes it.
 */
using UnityEngine;

public class PlayerAvatar : MonoBehaviour 
{
	public Renderer Avatar;
	public Texture2D NoAvatar;
    public TMPro.TextMeshPro Name;
    public TMPro.TextMeshPro Dist;
    public GameObject MoveRoot;

    private Vector3 mWorldHeight;

	// Use this for initialization
	void Awake () 
    {
        // Replaces the assigned Name with the first TextMeshPro found on this object or its
        // children.
        Name = GetComponentInChildren<TMPro.TextMeshPro>();
	}
	
	void Start () 
    {
	
	}

    void Update () {

        // Follows while the player is less than 13 units past the marker's x, copying the player's
        // y but never going below -10; once passed, the marker deactivates itself.
        if(Player.Instance.Position().x < (mWorldHeight.x + 13))
        {
            mWorldHeight.y = Player.Instance.Position().y;
            mWorldHeight.y = Mathf.Clamp(mWorldHeight.y, -10, float.PositiveInfinity);
            MoveRoot.transform.position = mWorldHeight;
        }else{
            gameObject.SetActive(false);
        }
    }

	public void SetupAvatar(UM_Score s)
	{
        DebugConsole.L(this, "Calling setup avatar for this Score: " + s);

        if(s.Player.SmallPhoto != null)
		{
            Texture2D tex = s.Player.SmallPhoto;
			Avatar.material.mainTexture = tex;
		}else{

			Avatar.material.mainTexture = NoAvatar;
		}
        Name.text = s.Player.Name;
        Dist.text = s.LongScore.ToString("0000m");

        // x = score + start piece x - 20, so a score of 150 with the start piece at x 0 gives x
        // 130.
        mWorldHeight = new Vector3(s.LongScore, transform.position.y, transform.position.z);
        mWorldHeight.x += (LevelManager.Instance.StartPiece.transform.position.x - 20);
        transform.position = mWorldHeight;
	}
}
