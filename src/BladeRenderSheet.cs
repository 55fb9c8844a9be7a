/*
 * Renders each blade configuration found under a Resources folder into one sprite sheet of camera
 * viewports and saves it as a PNG. Pressing R while idle starts the batch, and Update then runs a
 * state machine that advances one step per frame. Each step poses the parts under mHolder and sets
 * a viewport rect before the camera renders that frame. Because the camera clears only depth
 * during the run, every step's render adds to the same target texture. OnPostRender saves the
 * finished sheet, and the next Update destroys the parts and moves on to the next configuration.
 */
using UnityEngine;
using System.Text;
using System.Linq;
using UnityEngine.UI;


	public class BladeRenderSheet : MonoBehaviour
	{
		public bool mRenderTop = true;
		public bool mRenderMiddle = true;
		public bool mRenderBottom = true;
		public BladeConfiguration mBladeConfiguration;
		public Canvas canvas;
		public Text fullText;
		public Text topText;
		public int closeupResolution;

		/// <summary>
		/// Path inside a Resources folder that Start passes to Resources.LoadAll to fill the render
		/// queue.
		/// </summary>
		public string subdirectory = "BladeParts/Configurations";

		TextMesh mTextMesh;
		TextMesh mTopNameMesh;
		int mLayerId;
		/// <summary>
		/// Step counter for the render sequence: 0 is idle, 1 to 11 are one step per frame, 12
		/// tells OnPostRender to save, and 13 triggers cleanup.
		/// </summary>
		int mState;
		BladeLayer mTop;
		BladeDisk mMiddle;
		BladeDriver mBottom;
		RenderTexture mRenderTexture;
		Texture2D mDestTexture;
		Texture2D mDestHalfTexture;
		Transform mHolder;
		Camera mCamera;
		Quaternion mRotation;

		string fileName;
		BladeConfiguration[] queue;
		/// <summary>
		/// Position in queue, or -1 while idle and waiting for the R key.
		/// </summary>
		int index;

		void Start()
		{
			queue = Resources.LoadAll<BladeConfiguration>(subdirectory).ToArray();
			index = -1;
			mBladeConfiguration = null;

			mState = 0;
			mLayerId = LayerMask.NameToLayer("Offscreen 3D");
			mCamera = gameObject.GetComponent<Camera>();
			mRenderTexture = mCamera.targetTexture;
			// Sheet buffers: 1536 by 2048 for the full sheet, and the same width at half height
			// for a top-only sheet.
			mDestTexture = new Texture2D(1024 * 3 / 2, 1024 * 2, TextureFormat.ARGB32, false);
			mDestHalfTexture = new Texture2D(1024 * 3 / 2, 1024, TextureFormat.ARGB32, false);
			transform.position = new Vector3(0, 100, 0);
			mHolder = transform.GetChild(0);
			mTop = null;
			mMiddle = null;
			mBottom = null;
			mRotation = new Quaternion();
            mCamera.clearFlags = CameraClearFlags.Color;
            mCamera.backgroundColor = Color.black;
        }

		void Update()
		{
			// R is only read while idle, so it cannot restart a batch that is already running.
			if(index == -1)
			{
				if(Input.GetKeyDown(KeyCode.R))
				{
					index = 0;
					mBladeConfiguration = queue[0];
				}
			}

			// Starts a configuration: shows the title canvas over a full-frame viewport for one
			// frame before any parts are drawn.
			if(mBladeConfiguration != null && mTop == null && mState == 0)
			{
				fileName = mBladeConfiguration.gameObject.name;
				BladePartId blade = mBladeConfiguration.Layer.GetBladePartId();
				mTop = BladeManager.Instance.GetBladeTopObj(blade).GetComponent<BladeLayer>();
				fullText.text = mBladeConfiguration.ProjectNumItemName;
				topText.text = mTop.PartName.ToUpper();
				canvas.gameObject.SetActive(true);
				mCamera.rect = new Rect(0, 0, 1, 1);
				// Clearing only depth leaves earlier colour in the target, so each later viewport
				// is drawn on top of the previous ones.
				mCamera.clearFlags = CameraClearFlags.Depth;
				mState = 1;
			}
			else if(mState != 0)
			{
				// The offset lines the case labels up with the sheet steps, so case 1 is state 3
				// and case 9 is state 11.
				switch(mState - 2)
				{
				// States 1 and 2 each use one frame to hide the canvas before
				// LoadBladeConfiguration runs in state 3.
				case -1:
				case 0:
					++mState;
					canvas.gameObject.SetActive(false);
					break;

				case 1://Render whole assembled blade
					LoadBladeConfiguration();

					mRotation.eulerAngles = new Vector3(-15, 0, 0);
					mHolder.localRotation = mRotation;
					// Viewport rects are normalized with the origin at the bottom left, so the
					// whole blade fills the upper-left quarter of the sheet.
					mCamera.rect = new Rect(0, .5f, .5f, .5f);
					mCamera.clearFlags = CameraClearFlags.Depth;
					++mState;
					break;

				case 2://Render Blade when decapped
					mRotation.eulerAngles = new Vector3(-90, 0, 0);
					mHolder.localRotation = mRotation;
					mCamera.rect = new Rect(.5f, .75f, .25f, .25f);
					++mState;
					break;

				case 3://Render top closeup
					mHolder.localRotation = Quaternion.identity;
					mCamera.rect = new Rect(.5f, .5f, .25f, .25f);
					++mState;
					break;

				case 4://Render bottom from underneath
					// Drops the top part by half its height so it is roughly centred on the
					// holder, and parks the other two parts 100 units along the holder's y axis.
					mTop.transform.localPosition = new Vector3(0, (mTop.TopBound - mTop.BottomBound) * -.5f, 0);
					mMiddle.transform.localPosition = new Vector3(0, 100, 0);
					mBottom.transform.localPosition = new Vector3(0, 100, 0);
					mRotation.eulerAngles = new Vector3(-90, 0, 0);
					mHolder.localRotation = mRotation;
					mCamera.rect = new Rect(0, .25f, .25f, .25f);
					++mState;
					break;

				case 5://Render bottom closeup
					mHolder.localRotation = Quaternion.identity;
					mCamera.rect = new Rect(0, 0, .25f, .25f);
					++mState;
					break;

				case 6://Render middle from the top
					mTop.transform.localPosition = new Vector3(0, 100, 0);
					mMiddle.transform.localPosition = new Vector3(0, (mMiddle.TopBound - mMiddle.BottomBound) * -.5f, 0);
					mBottom.transform.localPosition = new Vector3(0, 100, 0);
					mRotation.eulerAngles = new Vector3(-80, -10, 0);
					mHolder.localRotation = mRotation;
					mCamera.rect = new Rect(.25f, .25f, .25f, .25f);
					++mState;
					break;

				case 7://Render middle closeup
					mHolder.localRotation = Quaternion.identity;
					mCamera.rect = new Rect(.25f, 0, .25f, .25f);
					++mState;
					break;

				case 8://Render driver from the top
					mTop.transform.localPosition = new Vector3(0, 100, 0);
					mMiddle.transform.localPosition = new Vector3(0, 100, 0);
					mBottom.transform.localPosition = new Vector3(0, (mBottom.TopBound - mBottom.BottomBound) * -.5f, 0);
					mRotation.eulerAngles = new Vector3(-90, 0, 0);
					mHolder.localRotation = mRotation;
					mCamera.rect = new Rect(.5f, .25f, .25f, .25f);
					++mState;
					break;

				case 9://Render driver closeup
					mHolder.localRotation = Quaternion.identity;
					mCamera.rect = new Rect(.5f, 0, .25f, .25f);
					++mState;
					break;

				// Reached at state 13, one Update after OnPostRender has saved the sheet built in
				// states 3 to 11.
				default://Save image, cleanup, select next blade in queue, repeat process
					mTop.gameObject.SetActive(false);
					mMiddle.gameObject.SetActive(false);
					mBottom.gameObject.SetActive(false);
					GameObject.Destroy(mTop.gameObject);
					GameObject.Destroy(mMiddle.gameObject);
					GameObject.Destroy(mBottom.gameObject);
					mTop = null;
					mMiddle = null;
					mBottom = null;
					mBladeConfiguration = null;

                    // The colour clear over a full-frame rect wipes the sheet on the next frame,
                    // before the next configuration is drawn.
                    mCamera.clearFlags = CameraClearFlags.Color;
                    mCamera.rect = new Rect(0, 0, 1, 1);
					mState = 0;
					index += 1;
					// Moves to the next configuration, or returns to idle after the last one so R
					// can start a new pass.
					if(index < queue.Length)
					{
						mBladeConfiguration = queue[index];
					}
					else
					{
						index = -1;
					}
					break;
				}
			}
		}

		void OnPostRender()
		{
			// Runs after the camera has drawn the frame in which Update moved the state to 12, so
			// the driver closeup is already in the target.
			if(mState == 12)
			{
				SaveTexture(mBladeConfiguration.ProjectNumItemName);
				++mState;
			}
		}

		void AddWholeBlade()
		{
			// Bounds are scaled by each part's local y scale so the parts stack at their drawn
			// size.
			float driverBottom = mBottom.BottomBound * mBottom.transform.localScale.y;
			float driverTop = mBottom.TopBound * mBottom.transform.localScale.y;
			float middleBottom = mMiddle.BottomBound * mMiddle.transform.localScale.y;
			float middleTop = mMiddle.TopBound * mMiddle.transform.localScale.y;
			float topBottom = mTop.BottomBound * mTop.transform.localScale.y;


			// Stacks the parts with the driver's bottom at 0, e.g. a driver spanning -1 to 2 gets
			// y 1 and covers 0 to 3, and a middle spanning -0.5 to 0.5 then gets y 3.5 and covers
			// 3 to 4.
			float driverPos = -driverBottom;
			float middlePos = driverPos + driverTop - middleBottom;
			float topPos = middlePos + middleTop - topBottom;
			float wholeHeight = topPos + mTop.TopBound;

			// Shifts the whole stack down by 60 percent of its height, e.g. a height of 6 moves
			// every part down by 3.6.
			float adjust = wholeHeight * .6f;
			mTop.transform.localPosition = new Vector3(0, topPos - adjust, 0);
			mMiddle.transform.localPosition = new Vector3(0, middlePos - adjust, 0);
			mBottom.transform.localPosition = new Vector3(0, driverPos - adjust, 0);
		}

		/// <summary>
		/// Parts go on the offscreen layer under mHolder, and the mRender flags decide which of
		/// them stay active.
		/// </summary>
		void LoadBladeConfiguration()
		{
			BladePartId blade = mBladeConfiguration.Layer.GetBladePartId();
			blade.VariantId = mBladeConfiguration.TopVariant;
			mTop = BladeManager.Instance.GetBladeTopObj(blade).GetComponent<BladeLayer>();
			Utility.SetLayer(mTop.transform, mLayerId);
			mTop.transform.parent = mHolder;
			mTop.gameObject.SetActive(mRenderTop);

			blade = mBladeConfiguration.Disk.GetBladePartId();
			blade.VariantId = mBladeConfiguration.MiddleVariant;
			mMiddle = BladeManager.Instance.GetBladeMiddleObj(blade).GetComponent<BladeDisk>();
			Utility.SetLayer(mMiddle.transform, mLayerId);
			mMiddle.transform.parent = mHolder;
			mMiddle.gameObject.SetActive(mRenderMiddle);

			blade = mBladeConfiguration.Driver.GetBladePartId();
			blade.VariantId = mBladeConfiguration.BottomVariant;
			mBottom = BladeManager.Instance.GetBladeBottomObj(blade).GetComponent<BladeDriver>();
			Utility.SetLayer(mBottom.transform, mLayerId);
			mBottom.transform.parent = mHolder;
			mBottom.gameObject.SetActive(mRenderBottom);

			AddWholeBlade();

			fullText.text = mBladeConfiguration.ProjectNumItemName;
			topText.text = mTop.PartName.ToUpper();
		}

		/// <summary>
		/// Sets every pixel's alpha to 1 while keeping its colour, so the encoded PNG is fully
		/// opaque.
		/// </summary>
		void DeAlpha(Texture2D texture)
		{
			Color[] pixels = texture.GetPixels();
			for(int i = 0; i < pixels.Length; ++i)
			{
				pixels[i] = new Color(pixels[i].r, pixels[i].g, pixels[i].b, 1);
			}
			texture.SetPixels(pixels);
		}

		void SaveTexture(string name)
		{
			// Only ids from 0 to 999 are saved, because D3 pads them to three digits, e.g. 7
			// becomes 007.
			if(mBladeConfiguration.Id < 0 || mBladeConfiguration.Id >= 1000)
				return;

			string fileName = mBladeConfiguration.Id.ToString("D3") + "_" + mTop.PartName.Replace(" ", string.Empty) + "_" + (mMiddle.AliasName ?? mMiddle.PartName).Replace(" ", string.Empty) + "_" + (mBottom.AliasName ?? mBottom.PartName).Replace(" ", string.Empty); 

			RenderTexture.active = mRenderTexture;
			byte[] bytes = null;

			// With only the top part drawn, it reads the strip from y 1024 up, where the viewports
			// with rect y of .5 or higher land.
			if(!mRenderMiddle && !mRenderBottom)
			{
				mDestHalfTexture.ReadPixels(new Rect(0, 1024, 1024 * 3 / 2, 1024), 0, 0);
				DeAlpha(mDestHalfTexture);
				bytes = mDestHalfTexture.EncodeToPNG();
			}
			else
			{
				mDestTexture.ReadPixels(new Rect(0, 0, 1024 * 3 / 2, 1024 * 2), 0, 0);
				DeAlpha(mDestTexture);
				bytes = mDestTexture.EncodeToPNG();
			}

			StringBuilder path = new StringBuilder(1024);
			path.Length = 0;
			path.Append(Application.persistentDataPath);
			path.Append("/");
			path.Append("BladeRenders");
			if(!System.IO.Directory.Exists(path.ToString()))
			{
				System.IO.Directory.CreateDirectory(path.ToString());
			}
			path.Append("/");
			path.Append(fileName);
			path.Append(".png");
			System.IO.File.WriteAllBytes(path.ToString(), bytes);

			Debug.Log("Render sheet saved to: " + path.ToString());

			if(closeupResolution > 0)
			{
				// When closeupResolution is positive, a BladeUIRenderer prefab renders a separate
				// closeup into the Closeup subfolder and is then destroyed immediately.
				GameObject renderNode = Instantiate(Resources.Load<GameObject>("Utils/BladeUIRenderer")) as GameObject;
				BladeUIRenderer renderMan = renderNode.GetComponent<BladeUIRenderer>();

				path.Length = 0;
				path.Append(Application.persistentDataPath);
				path.Append("/");
				path.Append("BladeRenders/Closeup");
				if(!System.IO.Directory.Exists(path.ToString()))
				{
					System.IO.Directory.CreateDirectory(path.ToString());
				}
				path.Append("/");
				path.Append(fileName);
				path.Append(".png");
				renderMan.RenderBladeConfig(mBladeConfiguration, path.ToString(), closeupResolution);
				renderMan.Clear();
				GameObject.DestroyImmediate(renderNode.gameObject);
			}
		}
	}
