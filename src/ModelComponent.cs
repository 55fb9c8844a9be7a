/*
 * Holds the three model pieces of a SelroTor, stacks them on the blade and drives their material
 * brightness and environment map. Initialize takes the Bottom, Middle and Top transforms and
 * stacks them with PositionGeometry. It then creates the brightness variable and sets the current
 * arena's cubemap on every material of the top and bottom pieces, remembering the TopPlastic and
 * BottomPlastic materials. Update eases brightness toward the target that SetMaterialBrightness
 * pushes and writes it to those two materials. Middle-piece materials are never touched here.
 */
using System;
using UnityEngine;

public class ModelComponent
{
    private SelroTor mBlade;

    private Transform mBottomPiece;
    private Transform mMiddlePiece;
    private Transform mTopPiece;

    /// <summary>
    /// Radius and height are overwritten to 0.25 each time PositionGeometry runs.
    /// </summary>
    private float mRadius = 1.0f;
    private float mHeight = 1.0f;

    private Material mTopMaterial = null;
    private Material mBottomMaterial = null;

    private UserControlVariable mBrightness = null;

    public Transform BottomPiece
    {
        get { return mBottomPiece; }
    }

    public Transform MiddlePiece
    {
        get { return mMiddlePiece; }
    }

    public Transform TopPiece
    {
        get { return mTopPiece; }
    }

    public float Radius
    {
        get { return mRadius; }
    }

    public float Height
    {
        get { return mHeight; }
    }

    public float Brightness
    {
        get { return mBrightness.GetValue(); }
    }

    public void Initialize(SelroTor blade)
    {
        mBlade = blade;

        mBottomPiece = blade.Bottom.transform;
        mMiddlePiece = blade.Middle.transform;
        mTopPiece = blade.Top.transform;

        PositionGeometry();

        mBrightness = new UserControlVariable(UserControlVariable.VariableType.MAX,0, 1, 0.5f, 4.0f);

        // The cubemap belongs to the arena currently selected in ArenaManager.
        Cubemap arenaEnvMap = ArenaManager.Instance.GetArenaDescs()[ArenaManager.Instance.GetCurrentArena()].ArenaEnveMap;

        // Renderer.materials returns this renderer's own material instances, so texture and
        // brightness changes stay on this blade.
        MeshRenderer[] meshes = mTopPiece.GetComponentsInChildren<MeshRenderer>();
        if (meshes != null && meshes.Length > 0)
        {
            for (int i = 0; i < meshes.Length; i++)
            {
                for (int j = 0; j < meshes[i].materials.Length; j++)
                {
                    // If several materials match the name, the last one found is kept.
                    if (meshes[i].materials[j].name.Contains("TopPlastic"))
                    {
                        mTopMaterial = meshes[i].materials[j];
                    }

                    meshes[i].materials[j].SetTexture("_CubeTex", arenaEnvMap);
                }
            }
        }
        meshes = mBottomPiece.GetComponentsInChildren<MeshRenderer>();
        if (meshes != null && meshes.Length > 0)
        {
            for (int i = 0; i < meshes.Length; i++)
            {
                for (int j = 0; j < meshes[i].materials.Length; j++)
                {
                    if (meshes[i].materials[j].name.Contains("BottomPlastic"))
                    {
                        mBottomMaterial = meshes[i].materials[j];
                    }

                    meshes[i].materials[j].SetTexture("_CubeTex", arenaEnvMap);
                }
            }
        }
    }

    /// <summary>
    /// Reassigns the current arena cubemap to the same top and bottom materials without re-finding
    /// the brightness materials.
    /// </summary>
    public void UpdateEnvMap()
    {
        Cubemap arenaEnvMap = ArenaManager.Instance.GetArenaDescs()[ArenaManager.Instance.GetCurrentArena()].ArenaEnveMap;

        MeshRenderer[] meshes = mTopPiece.GetComponentsInChildren<MeshRenderer>();
        if (meshes != null && meshes.Length > 0)
        {
            for (int i = 0; i < meshes.Length; i++)
            {
                for (int j = 0; j < meshes[i].materials.Length; j++)
                {
                    meshes[i].materials[j].SetTexture("_CubeTex", arenaEnvMap);
                }
            }
        }
        meshes = mBottomPiece.GetComponentsInChildren<MeshRenderer>();
        if (meshes != null && meshes.Length > 0)
        {
            for (int i = 0; i < meshes.Length; i++)
            {
                for (int j = 0; j < meshes[i].materials.Length; j++)
                {
                    meshes[i].materials[j].SetTexture("_CubeTex", arenaEnvMap);
                }
            }
        }
    }

    /// <summary>
    /// Destroys the piece objects and nulls the fields, so the piece properties return null
    /// afterward.
    /// </summary>
    public void Destroy()
    {
        if (mBottomPiece != null)
        {
            GameObject.Destroy(mBottomPiece.gameObject);
            mBottomPiece = null;
        }
        if (mMiddlePiece != null)
        {
            GameObject.Destroy(mMiddlePiece.gameObject);
            mMiddlePiece = null;
        }
        if (mTopPiece != null)
        {
            GameObject.Destroy(mTopPiece.gameObject);
            mTopPiece = null;
        }		
    }

    public void Reset()
    {
        PositionGeometry();
    }

    public void Update(float dTime)
    {
        mBrightness.Update(dTime);

        if (mTopMaterial != null)
            mTopMaterial.SetFloat("_Brightness", mBrightness.GetValue());
        if (mBottomMaterial != null)
            mBottomMaterial.SetFloat("_Brightness", mBrightness.GetValue());
    }

    /// <summary>
    /// Averages the positions of pieces whose y is above the ground height minus 0.5. With ground
    /// at 0, pieces at y 1 and 0.5, and the third at -2, only the first two count, giving an
    /// average y of 0.75. If no piece counts, the blade's own position is returned.
    /// </summary>
    public Vector3 GetCenterLocationOfPieces()
    {
        Vector3 pos = Vector3.zero;
        float avg = 0;

        Vector3 tempPos = mTopPiece.position;

        if (tempPos.y > ArenaManager.Instance.GetGroundYValueAtLocation(tempPos) - 0.5f)
        {
            pos += tempPos;
            avg++;
        }

        tempPos = mMiddlePiece.position;

        if (tempPos.y > ArenaManager.Instance.GetGroundYValueAtLocation(tempPos) - 0.5f)
        {
            pos += tempPos;
            avg++;
        }

        tempPos = mBottomPiece.position;

        if (tempPos.y > ArenaManager.Instance.GetGroundYValueAtLocation(tempPos) - 0.5f)
        {
            pos += tempPos;
            avg++;
        }

        if (avg > 0.01)
            return pos / avg;

        return mBlade.transform.position;
    }

    /// <summary>
    /// Reparents every piece to the blade's Blade object and stacks them. Each piece is offset so
    /// that its scaled lower bound rests at the running height, which then grows by the piece's
    /// bound span. For a bottom part with bounds -0.1 to 0.2 at scale 1, the bottom piece sits at y
    /// 0.1 and the height reaches 0.3. A middle part with bounds 0 to 0.05 then sits at 0.3, and
    /// the height reaches 0.35.
    /// </summary>
    public void PositionGeometry()
    {

        BladeLayer top = mBlade.Top;
        BladeDisk middle = mBlade.Middle;
        BladeDriver bottom = mBlade.Bottom;

        mBottomPiece.parent = mBlade.Blade.transform;
        mBottomPiece.localPosition = Vector3.zero;
        mBottomPiece.localRotation = Quaternion.identity;

        mMiddlePiece.parent = mBlade.Blade.transform;
        mMiddlePiece.localPosition = Vector3.zero;
        mMiddlePiece.localRotation = Quaternion.identity;

        mTopPiece.parent = mBlade.Blade.transform;
        mTopPiece.localPosition = Vector3.zero;
        mTopPiece.localRotation = Quaternion.identity;

        float bottomLowerBound = bottom.BottomBound * mBottomPiece.localScale.y;
        float bottomTopBound = bottom.TopBound * mBottomPiece.localScale.y;

        float middleBottomBound = middle.BottomBound * mMiddlePiece.localScale.y;
        float middleTopBound = middle.TopBound * mMiddlePiece.localScale.y;

        float topLowerBound = top.BottomBound * mTopPiece.localScale.y;

        float curYHeight = 0.0f;

        mBottomPiece.localPosition = new Vector3(0.0f, curYHeight - bottomLowerBound, 0);
        curYHeight += (bottomTopBound - bottomLowerBound);
        mMiddlePiece.localPosition = new Vector3(0.0f, curYHeight - middleBottomBound, 0);
        curYHeight += (middleTopBound - middleBottomBound);
        mTopPiece.localPosition = new Vector3(0.0f, curYHeight - topLowerBound, 0);

        // Fixed values, independent of the bounds computed above.
        mHeight = 0.25f;
        mRadius = 0.25f;
    }

    /// <summary>
    /// Stacks loose parts the way PositionGeometry stacks a blade's pieces, for displays that show
    /// parts without a blade: each lower bound rests on the previous top bound, at unit scale.
    /// </summary>
    public static void GetPositions(Transform top, Transform middle, Transform bottom, ref Vector3 topPos, ref Vector3 middlePos, ref Vector3 bottomPos)
    {
        // Each transform must carry a BladePart, whose BottomBound and TopBound are read as is.
        BladePart topPart = top.GetComponent<BladePart>();
        BladePart middlePart = middle.GetComponent<BladePart>();
        BladePart bottomPart = bottom.GetComponent<BladePart>();

        float curYHeight = 0.0f;

        bottomPos = new Vector3(0.0f, curYHeight - bottomPart.BottomBound, 0);
        curYHeight += (bottomPart.TopBound - bottomPart.BottomBound);
        middlePos = new Vector3(0.0f, curYHeight - middlePart.BottomBound, 0);
        curYHeight += (middlePart.TopBound - middlePart.BottomBound);
        topPos = new Vector3(0.0f, curYHeight - topPart.BottomBound, 0);
    }

    /// <summary>
    /// Sets a quick-ease target for the brightness value over the given duration; Update applies
    /// the eased value to the materials.
    /// </summary>
    public void SetMaterialBrightness(float value, float duration)
    {
        mBrightness.PushControlValue(UserControlVariable.ValueEaseType.QUICK, value, duration);
    }
}
