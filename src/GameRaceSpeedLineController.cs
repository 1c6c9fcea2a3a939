/*
 * Scrolls a speed-line texture and fades its material colour. While running, the texture offset
 * slides and the colour eases toward the chosen stored colour; when stopped, both ease back toward
 * zero offset and the hide colour. Update picks the mode each frame from mIsUvShouldChange, which
 * StartOrStopUvChange sets.
 */
using UnityEngine;

public class GameRaceSpeedLineController : UnityEngine.MonoBehaviour  {
    public float mUvChangeSpeed = 1;
    public bool mIsUvShouldChange;
    public Color mSpeedLineHideColor;
    public Color[] mStoredColrs;

    private string[] mCollectColorPropertyNames;
    private string mColorPropertyName;

    private Color mCurShowColor;

    void Start () 
	{
        // Checked in order and the last one the material has wins, so _TintColor is chosen when
        // both exist; with neither, the name stays empty and colour writes are skipped.
        mCollectColorPropertyNames = new []{"_MainColor","_TintColor"};
        mColorPropertyName = GetColorPropertyName();

        // mStoredColrs needs at least one entry.
        mCurShowColor = mStoredColrs[0];
	}
	
	// Update is called once per frame
	void Update () 
	{
        if (mIsUvShouldChange)
        {
            ChangeUv();
        }
        else
        {
            ClearUvAlpha();
        }
	}

    public void StartOrStopUvChange(bool pIsChange)
    {
        mIsUvShouldChange = pIsChange;
    }

    public void SetUvChangeSpeed(float pValue)
    {
        mUvChangeSpeed = pValue;
    }

    public void SetCurUseColor(int pTempIndex)
    {
        mCurShowColor = mStoredColrs[pTempIndex];

        if (mColorPropertyName == string.Empty)
        {
            return;
        }

        // Snaps the material to the hide colour so ChangeUv fades the new colour in from hidden.
        SetMaterialColor(mSpeedLineHideColor);
    }

    void ChangeUv()
    {
        Vector2 pTempVector = GetComponent<Renderer>().material.mainTextureOffset;
        float pTempValue = pTempVector.x - Time.deltaTime * mUvChangeSpeed;

        // Wraps the offset back to 1 once it passes 0, so 0.01 minus a step of 0.02 becomes 1.
        if (pTempValue < 0f)
        {
            pTempValue = 1f;
        }

        pTempVector = new Vector2(pTempValue,0);
        GetComponent<Renderer>().material.mainTextureOffset = pTempVector;


        Color pTempColor = Color.Lerp(GetMaterialColor(), mCurShowColor,Time.deltaTime * 10f);

        SetMaterialColor(pTempColor);
    }

    void ClearUvAlpha()
    {
        Vector2 pTempVector = GetComponent<Renderer>().material.mainTextureOffset;
        float pTempValue = pTempVector.x;

        // Moves a deltaTime*mUvChangeSpeed share of the remaining gap each frame rather than a
        // fixed step.
        pTempValue = Mathf.Lerp(pTempValue,0f,Time.deltaTime * mUvChangeSpeed);

        pTempVector = new Vector2(pTempValue,0);
        GetComponent<Renderer>().material.mainTextureOffset = pTempVector;

        Color pTempColor = Color.Lerp(GetMaterialColor(), mSpeedLineHideColor,Time.deltaTime * mUvChangeSpeed*10f);

        SetMaterialColor(pTempColor);
    }

    void SetMaterialColor(Color pTempColor)
    {
        if (mColorPropertyName == string.Empty)
        {
            return;
        }

        GetComponent<Renderer>().material.SetColor(mColorPropertyName, pTempColor);
    }

    Color GetMaterialColor()
    {
        return GetComponent<Renderer>().material.GetColor(mColorPropertyName);
    }
    
    string GetColorPropertyName()
    {
        string pTempColorPropertyName = string.Empty;

        foreach (var pTemp in mCollectColorPropertyNames)
        {
            if(GetComponent<Renderer>().material.HasProperty(pTemp))
            {
                pTempColorPropertyName = pTemp;
            }
        }

        return pTempColorPropertyName;
    }
}
