/*
 * Produces and delivers car preview images. A thumbnail request is queued with its callback and
 * resolved in order: the bundled Resources folder, then a PNG in the persistent data folder, and
 * only then a fresh render. A render loads the garage prefab and applies the preset's paint and
 * decals. A dedicated camera shoots the car into a supersampled render texture, which is halved
 * down to output size, read back into a Texture2D and written out as PNG. A static flag shared by
 * all instances makes pending loads wait while any render runs, and per-instance fields record
 * what OnLevelUnload must undo if a render is interrupted.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
public class CarThumbnails : MonoBehaviour {
	public delegate void OnIconLoad(Texture tex);
	
	private class LoadData {
	    public string texName { get; set; }
	    public string carName { get; set; }
	    public int preset { get; set; }
	    public OnIconLoad callback { get; set; }
	}
	
	
	public Transform rendPosition;
	public Camera rendCamera;
	public WheelRotation wheelRotation;
	
	public static readonly string RESOURCE_THUMBNAILS_PATH = "CarThumbnails";
	public static readonly string RESOURCE_THUMBNAILS_PATH_FULL = "Assets/Textures/Resources/" + RESOURCE_THUMBNAILS_PATH;
	public static readonly string CAR_THUMBNAILS_CACHE = "Assets/Textures/CarThumbnailsCache/";
	
	private List<LoadData> iconRequests = new List<LoadData>();
	private RenderTexture _canvas;
	private bool loadCoroutineRunning = false;
	/// <summary>
	/// Static, so it is shared by every CarThumbnails instance: LoadTexture in any instance waits
	/// on it before starting its own render.
	/// </summary>
	private static bool inRendering = false;
	/// <summary>
	/// True only while this instance's render is between setup and cleanup; OnLevelUnload uses it
	/// to decide whether renderCar and the flare state belong to this instance.
	/// </summary>
	private bool renderingHere = false;
	private GameObject renderCar;
	private bool renderFlaresEnabled = false;
	
	
	public static string APP_THUMBNAILS_PATH {
		get {
			return Application.persistentDataPath;
		}
	}
	
	/// <summary>
	/// Output is 512x256, or 256x128 when the quality manager reports SD; the canvas and every shot
	/// texture are sized from these.
	/// </summary>
	private int rendWidth {
	    get {
	        return 512 / (QualityManager.instance().IsSD ? 2 : 1);
	    }
	}

	private int rendHeight {
	    get {
	        return 256 / (QualityManager.instance().IsSD ? 2 : 1);
	    }
	}
	
	/// <summary>
	/// For example ("car", 3) gives "car_p3", the base name shared by Resources entries and PNG
	/// files.
	/// </summary>
	public static string ToTexName(string carName, int presetId) {
	    return string.Format("{0}_p{1}", carName, presetId);
	}
	
	/// <summary>
	/// Callers pass the ToTexName result here, giving for example "dir/car_p3.png".
	/// </summary>
	public static string PathToImage(string carName, string directory) {
	    return string.Format("{0}/{1}.png", directory, carName);
	}
	
	/// <summary>
	/// The canvas is superSample times the output size in each dimension, with a 16-bit depth
	/// buffer; RenderCar halves it back down afterwards.
	/// </summary>
	private void CreateCanvas(int superSample = 2, int msaa = 1) {
	    _canvas = new RenderTexture(rendWidth * superSample, rendHeight * superSample, 16, RenderTextureFormat.ARGB32);
	    _canvas.antiAliasing = msaa;
	    _canvas.autoGenerateMips = false;
	}

	/// <summary>
	/// After Destroy, !_canvas evaluates true, so the next RenderCar recreates a canvas at the
	/// default 2x.
	/// </summary>
	private void ReleaseCanvas() {
	    Destroy(_canvas);
	}
	
	/// <summary>
	/// Drops queued requests and stops every coroutine started on this component; if one was
	/// mid-render, the car is destroyed, flares are restored, and the shared flag is cleared so
	/// other instances stop waiting.
	/// </summary>
	public void OnLevelUnload() {
	    iconRequests.Clear();
	    StopAllCoroutines();
	    if(renderingHere) {
	        if(renderCar) {
	            Destroy(renderCar);
	        }
	        if(renderFlaresEnabled && ProFlareBatch.Instance) {
	            ProFlareBatch.Instance.enabled = true;
	        }
	        renderCar = null;
	        renderFlaresEnabled = false;
	        renderingHere = false;
	        inRendering = false;
	    }
	    Resources.UnloadUnusedAssets();
	}

	public IEnumerator RenderCar(string carName, string directory, int presetId) {
		var data = CarVisualSettings.LoadSettingsByCarName(carName, true);
		var preset = data.Presets.Find(a => a.Id == presetId);
		var paintDesc = data.GetCarPaintById(preset.PaintId);
		var wheelPaintDesc = data.GetWheelPaintById(preset.WheelPaintId);
		var carDecalLayers = data.GetDecalSetById(preset.DecalSetId);
		yield return CoroutineStarter.StartCoroutine(RenderCar(carName, directory, presetId, paintDesc, wheelPaintDesc, carDecalLayers));
		
	}
	
	/// <summary>
	/// Renders the custom preset into the persistent data folder, merging the current decal set
	/// with the set whose Id equals the custom preset id.
	/// </summary>
	public IEnumerator RenderCustomCar(string carName, CarVisualSettings data) {
		
		string directory = CarThumbnails.APP_THUMBNAILS_PATH;
		int presetId = Settings.customPresetId;
		
		var preset = data.Presets.Find(a => a.Id == presetId);
		var paintDesc = data.GetCarPaintById(preset.PaintId);
		var wheelPaintDesc = data.GetWheelPaintById(preset.WheelPaintId);
		
		var left = new List<CarDecalDesc>();
		var right = new List<CarDecalDesc>();
		var top = new List<CarDecalDesc>();
		
		var decalsForView = CarDecalLayers.Create(0);
		
		// Each view lists the current set's layers first, then the custom set's; the merged set
		// keeps the current set's Id.
		left.AddRange(data.DecalSet.GetLayersForView(CarDecalLayers.LEFT));
		right.AddRange(data.DecalSet.GetLayersForView(CarDecalLayers.RIGHT));
		top.AddRange(data.DecalSet.GetLayersForView(CarDecalLayers.TOP));
		
		var customDecalSet = data.DecalSets.Find(p => p.Id == Settings.customPresetId);
		if (customDecalSet != null) {
			left.AddRange(customDecalSet.GetLayersForView(CarDecalLayers.LEFT));
			right.AddRange(customDecalSet.GetLayersForView(CarDecalLayers.RIGHT));
			top.AddRange(customDecalSet.GetLayersForView(CarDecalLayers.TOP));
		}
		
		decalsForView.Id = data.DecalSet.Id;
		decalsForView.SetLayersForView(CarDecalLayers.LEFT, left);
		decalsForView.SetLayersForView(CarDecalLayers.RIGHT, right);
		decalsForView.SetLayersForView(CarDecalLayers.TOP, top);
		
		yield return CoroutineStarter.StartCoroutine(RenderCar(carName, directory, presetId, paintDesc, wheelPaintDesc, decalsForView));
		
	}
	
	//variations==================
	public IEnumerator RenderCar(string carName, string directory, int presetId, CarPaintDesc paintDesc, WheelPaintDesc wheelPaintDesc, CarDecalLayers carDecalLayers, Texture2D extShot = null) {
		if(!Directory.Exists(directory))
		  Directory.CreateDirectory(directory);
		
		string texName = ToTexName(carName, presetId);
		
		// A caller-supplied extShot receives the pixels instead of a new texture; either way, that
		// texture is the one encoded and written below.
		Texture2D shot = extShot ? extShot : NewRenderTexture();
		
		yield return StartCoroutine(RenderCar(carName, paintDesc, wheelPaintDesc, carDecalLayers, shot));
		
		File.WriteAllBytes(PathToImage(texName, directory), shot.EncodeToPNG());
	}
	
	public Texture2D NewRenderTexture() {
	    return new Texture2D(rendWidth, rendHeight, TextureFormat.ARGB32, false);
	}
	
	public IEnumerator RenderCar(string carName, CarPaintDesc paintDesc, WheelPaintDesc wheelPaintDesc, CarDecalLayers carDecalLayers, Texture2D shot) {
	    // Both flags are raised before the first yield, so waiting loaders and OnLevelUnload see
	    // the render from its start.
	    inRendering = true;
	    renderingHere = true;
	    renderFlaresEnabled = false;
	    ResourcesLoaderRequest request = ResourcesLoader.LoadAsync("CarGarage/" + carName);
	    yield return request.request;
	    GameObject car = Instantiate(request.asset, rendPosition.position, Quaternion.identity) as GameObject;
	    renderCar = car;
        wheelRotation.car = car;
	    CarVisual carVisual = car.GetComponent<CarVisual>();
	    // Each settings list becomes a single-entry list, so ApplySettings can only choose the
	    // given paint, wheel paint and decal set.
	    carVisual.settings.Paints = new List<CarPaintDesc>() { paintDesc };
	    carVisual.settings.Paint = paintDesc;
	    carVisual.settings.WheelPaints = new List<WheelPaintDesc>() { wheelPaintDesc };
	    carVisual.settings.WheelPaint = wheelPaintDesc;
	    carVisual.settings.DecalSets = new List<CarDecalLayers>() { carDecalLayers };
	    carVisual.settings.DecalSet = carDecalLayers;
	    carVisual.ApplySettings();
	    bool flaresEnabled = false;
	    // Flares are turned off for the shot; the prior state is kept locally for normal cleanup
	    // and in renderFlaresEnabled for OnLevelUnload.
	    if(ProFlareBatch.Instance) {
	        flaresEnabled = ProFlareBatch.Instance.enabled;
	        renderFlaresEnabled = flaresEnabled;
	        ProFlareBatch.Instance.enabled = false;
	    }
	    yield return new WaitForEndOfFrame();
	    if(!_canvas) {
          CreateCanvas(/*superSample =*/ 2, /*msaa =*/ 1);
	    }
	    car.transform.parent = rendPosition.transform;
	    car.transform.localPosition = Vector3.zero;
	    car.transform.localRotation = Quaternion.identity;
	    // The camera is enabled only for this single manual Render into the canvas.
	    rendCamera.enabled = true;
	    rendCamera.targetTexture = _canvas;
	    rendCamera.Render();
	    rendCamera.targetTexture = null;
	    rendCamera.enabled = false;
	    RenderTexture imageSource = _canvas;
	    // Halves the image with bilinear blits until it is no wider than the output. For example,
	    // a 512-wide output from the 8x canvas (4096) takes three passes, 2048, 1024 and 512,
	    // while the default 2x canvas takes one. Intermediates are released, but the canvas never
	    // is.
	    while(imageSource.width > rendWidth) {
	        RenderTexture tmpImageSource = RenderTexture.GetTemporary(imageSource.width / 2, imageSource.height / 2, 0, RenderTextureFormat.ARGB32);
	        imageSource.filterMode = FilterMode.Bilinear;
	        imageSource.wrapMode = TextureWrapMode.Clamp;
	        Graphics.Blit(imageSource, tmpImageSource);
	        if(imageSource != _canvas) {
	            RenderTexture.ReleaseTemporary(imageSource);
	        }
	        imageSource = tmpImageSource;
	    }
	    // ReadPixels copies from the active render target, so imageSource is set as the target
	    // around the read.
	    FullScreenRenderer.setRT(imageSource);
	    shot.ReadPixels(new Rect(0, 0, rendWidth, rendHeight), 0, 0);
	    shot.Apply();
	    FullScreenRenderer.setRT(null);

	    if(imageSource != _canvas) {
	        RenderTexture.ReleaseTemporary(imageSource);
	    }
	    if(flaresEnabled) {
	        ProFlareBatch.Instance.enabled = true;
	    }
        wheelRotation.car = null;
	    Destroy(car);
	    renderCar = null;
	    renderFlaresEnabled = false;
	    renderingHere = false;
	    inRendering = false;
	}
	
	public IEnumerator RendAllCarsToResources(bool onlyNew = false) {
	    foreach(string carName in InfoCarData.instance.carInfoDict.Keys) {
            if(carName == "ford_mustang_boss_302")
                continue;
		    yield return CoroutineStarter.StartCoroutine(RendCarToResources(carName, onlyNew));
        }
	}
	
	/// <summary>
	/// An 8x-supersampled, 8x-MSAA canvas serves every preset of this car and is destroyed at the
	/// end.
	/// </summary>
	public IEnumerator RendCarToResources(string carName, bool onlyNew = false) {
		CreateCanvas(8, 8);
		CarVisualSettings data = CarVisualSettings.LoadSettingsByCarName(carName, true);
		foreach(CarVisualPreset preset in data.Presets) {
			CarPaintDesc paintDesc = data.GetCarPaintById(preset.PaintId);
			WheelPaintDesc wheelPaintDesc = data.GetWheelPaintById(preset.WheelPaintId);
			CarDecalLayers carDecalLayers = data.GetDecalSetById(preset.DecalSetId);
			// With onlyNew, a preset is skipped when its thumbnail already exists in Resources or
			// as a PNG in the persistent data folder.
			if(onlyNew) {
				Texture tex = null;
				
				tex = ResourcesLoader.Load<Texture>(string.Format("{0}/{1}", RESOURCE_THUMBNAILS_PATH, ToTexName(carName, preset.Id)));
				if(tex == null) {
				    tex = LoadTexByPath(PathToImage(ToTexName(carName, preset.Id), APP_THUMBNAILS_PATH));
				}
				while(loadCoroutineRunning) {
				    yield return new WaitForFixedUpdate();
				}
				if(tex != null)
				    continue;
			}
			// The custom preset goes to the persistent data folder, the same place runtime renders
			// go; every other preset goes to the cache folder.
			string resPath = preset.Id == Settings.customPresetId ? CarThumbnails.APP_THUMBNAILS_PATH : CAR_THUMBNAILS_CACHE;
			yield return CoroutineStarter.StartCoroutine(RenderCar(carName, resPath, preset.Id, paintDesc, wheelPaintDesc, carDecalLayers));
		}
		ReleaseCanvas();
	}
	
	private Texture2D LoadTexByPath(string path) {
	  if(File.Exists(path)) {
	      // The texture starts at 0x0; LoadImage resizes it to the file's dimensions.
	      Texture2D texture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
	      texture.name = Path.GetFileNameWithoutExtension(path);
	      texture.LoadImage(File.ReadAllBytes(path));
	      return texture;
	  }
	  return null;
	}
	
	//public functions===============
	
	public void GetThumbnailForCar(string carName, int presetId, OnIconLoad callback) {
	    string texName = ToTexName(carName, presetId);
	    LoadData request = new LoadData();
        request.texName = texName;
        request.carName = carName;
        request.preset = presetId;
        request.callback = callback;
        // The request is queued before the loader starts, because delivery finds it in the queue
        // by texture name.
        iconRequests.Add(request);
	    StartCoroutine(LoadTexture(texName, carName, presetId));
	}
	
	//coroutines=============
	private IEnumerator OnTexLoadedWait(string texName, Texture texture) {
	    // Delivery waits for the end of the frame, so even an immediate Resources hit calls back
	    // asynchronously.
	    yield return new WaitForEndOfFrame();
	    OnTexLoaded(texName, texture);
	}
	
	private void OnTexLoaded(string texName, Texture texture) {
	    // Only the first queued request with this name is answered and removed, so each
	    // LoadTexture run answers one request. After a level unload clears the queue, nothing is
	    // called.
	    LoadData request = iconRequests.Find(a => a.texName == texName);
	    if(request != null) {
	        request.callback(texture);
	        iconRequests.Remove(request);
	    }
	}
	
	private IEnumerator LoadTexture(string texName, string carName, int presetId) {
	    string resPath = string.Format("{0}/{1}", RESOURCE_THUMBNAILS_PATH, texName);
	    Texture image = ResourcesLoader.Load<Texture>(resPath);
	    if(image != null) {
	        yield return StartCoroutine(OnTexLoadedWait(texName, image));
	        yield break;
	    }
	    resPath = string.Format("{0}/{1}.png", APP_THUMBNAILS_PATH, texName);
	    image = LoadTexByPath(resPath);
	    if (image != null) {
	        yield return StartCoroutine(OnTexLoadedWait(texName, image));
	        yield break;
	    }
	    
	    // Waits frame by frame while any instance is rendering, then renders into the persistent
	    // folder and reads the result back from disk.
	    while (inRendering)
	        yield return null;
	    yield return StartCoroutine(RenderCar(carName, APP_THUMBNAILS_PATH, presetId));
	    image = LoadTexByPath(resPath);
	    yield return StartCoroutine(OnTexLoadedWait(texName, image));
	}
}
