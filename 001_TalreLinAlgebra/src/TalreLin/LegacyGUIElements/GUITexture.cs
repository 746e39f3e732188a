using System;
using System.Linq;
using UnityEngine;

namespace TalreLin.LegacyGUIElements
{
	/// <summary>
	/// Draws the texture as a quad parented to the first camera whose culling mask includes this
	/// object's layer.
	/// </summary>
	public class GUITexture : GUIElement
	{
		public Texture texture; // The texture used for drawing.
		public Color color; // The color to tint the texture.
		public Rect pixelInset = new Rect(0F, 0F, 0F, 0F);// Controls placement relative to transform.position.
		public RectOffset border; // Border thickness.

		private Camera cameraRenderingThisObject;
		private GameObject meshObject;
		private MeshRenderer meshObjectRenderer;
		private GUITextureUpdater updater;
		private Material meshMaterial;
		private bool initialized;
		private float lastLocalZ;

		void Awake()
		{
			Initialize();
		}

		void Initialize()
		{
			// Runs once only; GetScreenRect may trigger it before Awake has run.
			if (initialized)
			{
				return;
			}
			initialized = true;
			cameraRenderingThisObject = FindCameraRenderingThisObject();
			if(cameraRenderingThisObject != null){
				CreateMeshRepresentation();
			}else{
				Debug.LogError("can't find camera rendering this object:"+gameObject.name, gameObject);
			}
		}

		void Update()
		{
			// A texture swap shows up on the next Update.
			if(meshMaterial.mainTexture != texture){
				meshMaterial.mainTexture = texture;
			}
		}
		
		void LateUpdate()
		{
			if(transform.hasChanged){
				UpdateQuad();
			}	
		}
		
		public void UpdateQuad()
		{
			updater.UpdatePos();
			UpdateRenderingOrder();
		}
		
		Camera FindCameraRenderingThisObject()
		{
			return FindObjectsOfType<Camera>().Where(c => CameraCullingLayerIncludesLayer(c, gameObject.layer)).FirstOrDefault();
		}
		
		void CreateMeshRepresentation()
		{
			meshObject = GameObject.CreatePrimitive(PrimitiveType.Quad);
			// getting rid of quad's collider, as we only want a mesh renderer
			meshObject.GetComponent<Collider>().enabled = false;
			// Parented to the camera so the quad moves with it.
			meshObject.transform.SetParent(cameraRenderingThisObject.transform);
			meshObject.name = gameObject.name;

			// Each element gets its own material, so renderQueue changes affect only this quad.
			meshMaterial = new Material(Shader.Find("Unlit/Transparent"));
			meshMaterial.mainTexture = texture;

			meshObjectRenderer = meshObject.GetComponent<MeshRenderer>();
			meshObjectRenderer.material = meshMaterial;

			// Same layer as the element, so the chosen camera renders it.
			meshObject.layer = gameObject.layer;

			// Needs meshObjectRenderer, so this must come after the renderer is assigned.
			ConvertZToRenderingOrder();

			updater = meshObject.AddComponent<GUITextureUpdater>();
			updater.Init(cameraRenderingThisObject, this, meshObjectRenderer);
		}
		
		void UpdateRenderingOrder()
		{
			// update only if neccessary
			if(lastLocalZ != transform.localPosition.z)
			{
				ConvertZToRenderingOrder();
			}
		}

		/// <summary>
		/// Local z sets the draw order as 3000 + round(z*10). For example, z 1.5 gives 3015 and z
		/// -0.3 gives 2997, and higher queues draw on top.
		/// </summary>
		void ConvertZToRenderingOrder()
		{
			// saving value to save comparisons later
			this.lastLocalZ = transform.localPosition.z;
			// applying rendering order instead
			meshObjectRenderer.sharedMaterial.renderQueue = 3000 + Mathf.RoundToInt(lastLocalZ * 10);
		}

		// indicates if the camera renders this layer
		public bool CameraCullingLayerIncludesLayer(Camera cam, int layerMask)
		{
			// The parameter is a layer index turned into a bit, so layer 5 tests bit 32.
			return ((cam.cullingMask & (1 << layerMask)) > 0);
		}
		
		/// <summary>
		/// Screen rect of the quad's bounds, with the origin at the bottom left as
		/// WorldToScreenPoint returns.
		/// </summary>
		public Rect GetScreenRect()
		{
			if (!initialized)
			{
				Initialize();
			}
			var a = cameraRenderingThisObject.WorldToScreenPoint(meshObjectRenderer.bounds.min);
			var b = cameraRenderingThisObject.WorldToScreenPoint(meshObjectRenderer.bounds.max);
			
			return new Rect(a.x, a.y, b.x-a.x, b.y-a.y);
		}

		/// <summary>
		/// Does not initialize first. v is in screen pixels and must have z 0 to hit.
		/// </summary>
		public override bool HitTest (Vector3 v)
		{
			Vector3 vector = cameraRenderingThisObject.WorldToScreenPoint(this.meshObjectRenderer.bounds.min);
			Vector3 max = cameraRenderingThisObject.WorldToScreenPoint(this.meshObjectRenderer.bounds.max);
			vector.z = 0f;
			max.z = 0f;
			Bounds bounds = new Bounds();
			bounds.min = vector;
			bounds.max = max;
			return bounds.Contains(v);
		}
	}
	
	/// <summary>
	/// Places and sizes the quad so that one unit of pixelInset equals one screen pixel.
	/// </summary>
	public class GUITextureUpdater : MonoBehaviour
	{
		Camera cam;
		GUITexture guiTexture;
		Vector3 fullscreenQuadScale; // for quad that fills the whole screen
		Vector3 transformMovementOffset;
		Vector3 centeredInsideFrustrumPosition;
		MeshRenderer meshObjectRenderer;

		public void Init(Camera cameraRenderingThis, GUITexture texture, MeshRenderer meshRenderer){
			this.cam = cameraRenderingThis;
			this.guiTexture = texture;
			this.meshObjectRenderer = meshRenderer;
			// calculate fullscreen quad
			CalculateFullscreenQuadScale();
			// update quad for current state
			UpdatePos();
		}
		
		/////////// QUAD SIZE

		void CalculateFullscreenQuadScale ()
		{
			// orthographic camera => scaling to the orthographic view size
			if (cam.orthographic) {
				// The orthographic view height is 2*orthographicSize world units, and the width
				// follows the aspect.
				fullscreenQuadScale = new Vector3(cam.aspect*cam.orthographicSize*2f, cam.orthographicSize*2f, 1f);
				// perspective camera => scaling for frustrum at XY-center
			} else {
				// plane sits just beyond the near clipping plane
				float cameraFrustrumNearClippingDistance = cam.nearClipPlane + 0.01f;
				// get frustrum height
				float cameraFrustrumHeight = Mathf.Tan(cam.fieldOfView * Mathf.Deg2Rad * 0.5f) * cameraFrustrumNearClippingDistance * 2.0f;
				// Frustum height at distance d is 2*d*tan(fov/2). For example, fov 60 with near
				// 0.3 gives d 0.31 and a height of about 0.358.
				fullscreenQuadScale = new Vector3(cam.aspect * cameraFrustrumHeight, cameraFrustrumHeight, 1f);
			}
			
			// scaling down by screen resolution to get the size of one pixel
			fullscreenQuadScale.x /= Screen.width;
			// This is now world units per pixel; a height of 10 over 1080 pixels gives about
			// 0.00926.
			fullscreenQuadScale.y /= Screen.height;
		}
		
		/////////// QUAD POSITION

		public void UpdatePos ()
		{
			// The 0.01 past the near plane keeps the quad from being clipped.
			float cameraFrustrumNearClippingDistance = cam.nearClipPlane + 0.01f;
			centeredInsideFrustrumPosition = cam.transform.position + cam.transform.forward * cameraFrustrumNearClippingDistance;
			// moving quad according to GUI element's normalized position that is applied to transform
			transformMovementOffset = new Vector3(guiTexture.transform.position.x * Screen.width, guiTexture.transform.position.y * Screen.height, guiTexture.transform.position.z);
			// width + x - width/2 is x + width/2, so the centre sits half the inset past its
			// corner, plus the transform offset. An inset of (10,20,100,50) at the origin centres
			// at (60,45).
			Vector3 position = new Vector3(guiTexture.pixelInset.width + guiTexture.pixelInset.x - 
				guiTexture.pixelInset.width/2 + transformMovementOffset.x, 
				guiTexture.pixelInset.height + guiTexture.pixelInset.y - 
				guiTexture.pixelInset.height/2 + transformMovementOffset.y, 
				cameraFrustrumNearClippingDistance);
			position = cam.ScreenToWorldPoint(position);
			position.z = centeredInsideFrustrumPosition.z;
			
			transform.position = position;
			
			// scale too
			Vector3 scale = new Vector3(fullscreenQuadScale.x * guiTexture.pixelInset.width, fullscreenQuadScale.y * guiTexture.pixelInset.height, 1f);
			// scale by desired size
			scale.Scale(Vector3.one + guiTexture.transform.localScale);
			
			// One is added to the transform scale, so a scale of 0 keeps the inset size and a
			// scale of 1 doubles it.
			transform.localScale = scale;
		}

		void Update()
		{
			// Checked every frame; the quad shows only while the element is enabled, has a texture
			// and is active.
			meshObjectRenderer.enabled = 
				guiTexture.enabled && 
				guiTexture.texture != null &&
				guiTexture.gameObject.active;
		}
	}
}
