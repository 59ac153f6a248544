using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.poco.DressUpItemsAllShop; using DressUpItemsAllShop = Assets.Scripts.poco.DressUpItemsAllShop;
using Assets.Scripts.poco.DressUpCategoriesAllShop; using DressUpCategoriesAllShop = Assets.Scripts.poco.DressUpCategoriesAllShop;
using DG.Tweening;
using System.Linq;
using System.Collections.Generic;
using Assets.Scripts.poco.DressUpBuyingItems; using DressUpBuyingItems = Assets.Scripts.poco.DressUpBuyingItems;
using Assets.Scripts.Helpers;
using Assets.Scripts.Api;
using Assets.Scripts.poco.DressUpCurrentAvatar; using DressUpCurrentAvatar = Assets.Scripts.poco.DressUpCurrentAvatar;
using Assets.Scripts.poco.DressUpAddItemAvatar; using DressUpAddItemAvatar = Assets.Scripts.poco.DressUpAddItemAvatar;
using Assets.Scripts.poco.DressUpItemsAlreadyBought; using DressUpItemsAlreadyBought = Assets.Scripts.poco.DressUpItemsAlreadyBought;
using ThirdParty.Analytics;

namespace Assets.Scripts.DressUp
{
	class DressUpScreen : MonoBehaviour
	{

		public static DressUpScreen instance = null;
		private RectTransform rectTransform;
		[SerializeField]
		private CanvasGroup clothItemsCanvasGroup;
		private Vector2 zoomOutPos;
		private Vector2 zoomInPos;
		private bool wasInit;

		[SerializeField]
		private RectTransform avatarRectTransform;
		[SerializeField]
		private Image avatarBody;
		private Image[] avatarBodyElements;
		private Image[] avatarClothElements;

		[SerializeField]
		private GameObject panelItemTypeScrollRect;
		[SerializeField]
		private GameObject panelClothSelectScrollRect;

		private bool isZoomIn = false;

		[SerializeField]
		private CanvasGroup canvasGroup;

		[SerializeField]
		private Image arrowLeft;

		[SerializeField]
		private Image arrowRight;

		[SerializeField]
		private Text headerText;

		private Vector2 hiddenPosition;

		private DressUpItemsAllShop.RootObject itemsAllShop;
		private DressUpCategoriesAllShop.RootObject categoriesAll;

		private int current_category_id;
		private int currentCategoryId;

		private List<GameObject> spawnAvatarObjects = new List<GameObject>();
		private List<GameObject> spawnItemsObjects = new List<GameObject>();
		private List<GameObject> spawnCategoriesObjects = new List<GameObject>();
		private List<int> itemsOwned = new List<int>();
		private List<int> currentBodies = new List<int>();
		private List<int> currentClothes = new List<int>();

		/**** TAB LOGIC ****/
		private int current_category_index; // index in the category adapter, a reference to actual cat array type & index
		private int current_category_type;
		private const int CAT_TYPE_BODY = 0;
		private const int CAT_TYPE_CLOTH = 1;
		private const int CAT_TYPE_SPECIAL = 2;

		private bool isDataLoaded = false;

		private Dictionary<string, int> mapCatKeyToId;

		public static bool isOpenChildObject = false;
		/**** END TABS ****/

		private void Awake()
		{
			instance = this;
			rectTransform = GetComponent<RectTransform>();
			hiddenPosition = new Vector2(0, -Screen.height);

			EnableDisableObject(false);
		}

		private void OnLoadGameData()
		{
			EnableDisableObject(false);

			rectTransform.anchoredPosition = hiddenPosition;
		}

		public void EnableDisableObject(bool value)
		{
			gameObject.SetActive(value);
			
			if (value)
			{
				isOpenChildObject = false;
				if (wasInit == false)
				{
					wasInit = true;
					zoomInPos = avatarBody.rectTransform.anchoredPosition;
					zoomOutPos = new Vector2(avatarBody.rectTransform.anchoredPosition.x, 700f);
				}

				current_category_id = -1;
				isDataLoaded = false;
				itemsOwned.Clear();
				currentBodies.Clear();
				currentClothes.Clear();
			}
		}

		public void OpenDressUpScreen()
		{
			canvasGroup.alpha = 0;
			EnableDisableObject(true);

			rectTransform.DOAnchorPosY(0, 0.3f).SetEase(Ease.InQuad);
			canvasGroup.DOFade(1, 0.5f);

			ResetData();

			downloadCnt = 0;

			LoadItemsList();
			LoadCategoriesList();
			LoadAlreadyBoughtItems();
		}

		private void LoadAlreadyBoughtItems()
		{
			LoadingPanel.instance.EnableDisableObject(true);
			CSRequestHelper csRequestHelper = new CSRequestHelper
			{
				Uri = RestApi.getAPI_DressUp_ItemsAlreadyBuy(),
				Method = "GET",
				Headers = GameManager.instance.getGameData().buildAuthDict()
			};

			ClientServerManager.SendServerCall<DressUpItemsAlreadyBought.RootObject>(csRequestHelper, response => {
				LoadingPanel.instance.EnableDisableObject(false);

				if (GameManager.instance.Response_IsLoggedOut(response))
					return;

				if (GameManager.instance.Response_HasErrors(response))
				{
					GameManager.instance.Response_ShowErrors("getAPI_DressUp_ItemsAlreadyBuy", response);
					return;
				}

				for (int i = 0; i < response.payload.dressing.Count; i++)
				{
					itemsOwned.Add(response.payload.dressing[i].id);
				}

				return;

			}, true, false);
		}

		private void CleanDuplicates()
		{
			for(int i = 0; i < currentBodies.Count(); ++i)
			{
				DressUpItemsAllShop.Item item = FindItemForId(currentBodies[i]);
				for(int j = i + 1; j < currentBodies.Count(); )
				{
					DressUpItemsAllShop.Item otherItem = FindItemForId(currentBodies[j]);
					if (item.item_category_id == otherItem.item_category_id)
					{
						currentBodies.RemoveAt(j);
						continue;
					}
					++j;
				}
				for(int j = 0; j < currentClothes.Count();)
				{
					DressUpItemsAllShop.Item otherItem = FindItemForId(currentClothes[j]);
					if (item.item_category_id == otherItem.item_category_id)
					{
						currentClothes.RemoveAt(j);
						continue;
					}
					++j;
				}
			}
			for (int i = 0; i < currentClothes.Count(); ++i)
			{
				DressUpItemsAllShop.Item item = FindItemForId(currentClothes[i]);
				for (int j = i + 1; j < currentClothes.Count();)
				{
					DressUpItemsAllShop.Item otherItem = FindItemForId(currentClothes[j]);
					if (item.item_category_id == otherItem.item_category_id)
					{
						currentClothes.RemoveAt(j);
						continue;
					}
					++j;
				}
				for (int j = 0; j < currentBodies.Count();)
				{
					DressUpItemsAllShop.Item otherItem = FindItemForId(currentBodies[j]);
					if (item.item_category_id == otherItem.item_category_id)
					{
						currentBodies.RemoveAt(j);
						continue;
					}
					++j;
				}
			}
		}

		private void AddOrReplaceCurrentBodyOrCloth(int id, bool isBody)
		{
			DressUpItemsAllShop.Item item = FindItemForId(id);
			string category = FindCategoryKeyForId(item.item_category_id);
			if (isBody)
			{
				for (int i = 0; i < currentBodies.Count(); ++i)
				{
					DressUpItemsAllShop.Item otherItem = FindItemForId(currentBodies[i]);
					string otherCat = FindCategoryKeyForId(otherItem.item_category_id);
					if (otherCat.Equals(category))
					{
						currentBodies[i] = id;
						return;
					}
				}
				currentBodies.Add(id);
			}
			else
			{
				for(int i = 0; i < currentClothes.Count(); ++i)
				{
					DressUpItemsAllShop.Item otherItem = FindItemForId(currentClothes[i]);
					string otherCat = FindCategoryKeyForId(otherItem.item_category_id);
					if (otherCat.Equals(category))
					{
						currentClothes[i] = id;
						return;
					}
				}
				currentClothes.Add(id);
			}
		}

		private void AddOrRemoveItemToAvatar(int id, bool isBody, int remove_id = 0)
		{
			if (remove_id == 0)
			{
				AddOrReplaceCurrentBodyOrCloth(id, isBody);
			}
			else
			{
				currentBodies.Remove(remove_id);
				currentClothes.Remove(remove_id);
			}
			UpdateAvatarBodiesAndClothes();
			RefreshItemsView_Prices();
		}

		private void SaveCurrentDressupAndExit()
		{
			LoadingPanel.instance.EnableDisableObject(true);
			DressUpAddItemAvatar.QueryParams queryParams = new DressUpAddItemAvatar.QueryParams();
			queryParams.bodies = new System.Collections.Generic.List<int>(currentBodies);
			queryParams.dressup = new System.Collections.Generic.List<int>(currentClothes);

			CSRequestHelper csRequestHelper = new CSRequestHelper
			{
				Uri = RestApi.getAPI_DressUp_SaveDressup(),
				Method = "PUT",
				Headers = GameManager.instance.getGameData().buildAuthDict(),
				Body = queryParams
			};

			ClientServerManager.SendServerCall<DressUpAddItemAvatar.RootObject>(csRequestHelper, response => {
				LoadingPanel.instance.EnableDisableObject(false);

				if (GameManager.instance.Response_IsLoggedOut(response))
					return;

				if (GameManager.instance.Response_HasErrors(response))
				{
					GameManager.instance.Response_ShowErrors("getAPI_DressUp_AddItemAvatar", response);
					return;
				}

				currentBodies.Clear();
				currentClothes.Clear();
				for (int i = 0; i < response.payload.bodies.Count; ++i)
				{
					currentBodies.Add(response.payload.bodies[i]);
				}
				for (int i = 0; i < response.payload.dressup.Count; ++i)
				{
					currentClothes.Add(response.payload.dressup[i]);
				}
                CleanDuplicates();

                LoadingPanel.instance.EnableDisableObject(false);
                GameManager.instance.SwitchTo(GameManager.GAMESTATE_CHAPTERS);

			}, true, false);
		}

		private void BuyItem(int item_id, bool isBody)
		{
			LoadingPanel.instance.EnableDisableObject(true);
			CSRequestHelper csRequestHelper = new CSRequestHelper
			{
				Uri = RestApi.getAPI_DressUp_BuyingItems(item_id),
				Method = "POST",
				Headers = GameManager.instance.getGameData().buildAuthDict()
			};

			ClientServerManager.SendServerCall<DressUpBuyingItems.RootObject>(csRequestHelper, response => {
				LoadingPanel.instance.EnableDisableObject(false);

				if (GameManager.instance.Response_IsLoggedOut(response))
					return;

				if (GameManager.instance.Response_HasErrors(response))
				{
					GameManager.instance.Response_ShowErrors("getAPI_DressUp_BuyingItems", response);
					return;
				}

				//update avatar
				GameManager.instance.getGameData().UpdateEnergyInfo(response.session.avatar.energy_daily, response.session.avatar.energy_premium);
				GameManager.instance.UpdateSessionAdsData(response.session.ads);
				itemsOwned.Add(item_id);

				AddOrRemoveItemToAvatar(item_id, isBody);
				return;
			}, true, false);
		}

		private void LoadCurrentDressing()
		{
			LoadingPanel.instance.EnableDisableObject(true);
			CSRequestHelper csRequestHelper = new CSRequestHelper
			{
				Uri = RestApi.getAPI_DressUp_GetItemAvatar(),
				Method = "GET",
				Headers = GameManager.instance.getGameData().buildAuthDict()
			};
			ClientServerManager.SendServerCall<DressUpCurrentAvatar.RootObject>(csRequestHelper, response => {
				LoadingPanel.instance.EnableDisableObject(false);

				if (GameManager.instance.Response_IsLoggedOut(response))
					return;

				if (GameManager.instance.Response_HasErrors(response))
				{
					GameManager.instance.Response_ShowErrors("getAPI_DressUp_GetItemAvatar", response);
					return;
				}

				currentBodies.Clear();
				currentClothes.Clear();
				for (int i = 0; i < response.payload.bodies.Count; ++i)
				{
					currentBodies.Add(response.payload.bodies[i].id);
				}
				for (int i = 0; i < response.payload.dressup.Count; ++i)
				{
					currentClothes.Add(response.payload.dressup[i].id);
				}
                CleanDuplicates();
				UpdateAvatarBodiesAndClothes();
				isDataLoaded = true;
				if(current_category_id == -1)
				{
					OnSpecialCategoryClick();
				}
			}, true, false);
		}

		private void UpdateAvatarBodiesAndClothes()
		{
			for (int i = 0; i < spawnAvatarObjects.Count; i++)
			{
				Spawner.Destroy(spawnAvatarObjects[i]);
			}
			spawnAvatarObjects.Clear();

			avatarBodyElements = new Image[currentBodies.Count()];
			avatarClothElements = new Image[currentClothes.Count()];

			if (itemsAllShop.payload.items.Count > 0)
			{
				Sprite sprite = AssetCache.instance.LoadSprite(itemsAllShop.payload.items[0].media.image);

				for (int i = 0; i < currentBodies.Count(); i++)
				{
					GameObject spawnedObject = Spawner.Spawn("BodyElement");
					spawnedObject.transform.SetParent(avatarBody.transform);
					spawnedObject.transform.localScale = new Vector2(1.7f, 1.7f);
					spawnedObject.transform.localPosition = Vector3.zero;
					RectTransform rt = spawnedObject.transform.GetComponent<RectTransform>();
					rt.offsetMax = new Vector2(rt.offsetMax.x, 0);
					spawnedObject.transform.SetSiblingIndex(i);

					avatarBodyElements[i] = spawnedObject.GetComponent<Image>();
					avatarBodyElements[i].GetComponent<AspectRatioFitter>().aspectRatio = (float)sprite.texture.width / (float)sprite.texture.height;
					avatarBodyElements[i].enabled = true;
					LoadItemSprite(avatarBodyElements[i], FindItemForId(currentBodies[i]));
					spawnAvatarObjects.Add(spawnedObject);
				}
				for (int i = 0; i < currentClothes.Count; i++)
				{
					GameObject spawnedObject = Spawner.Spawn("BodyElement");
					spawnedObject.transform.SetParent(avatarBody.transform);
					spawnedObject.transform.localScale = new Vector2(1.7f, 1.7f);
					spawnedObject.transform.localPosition = Vector3.zero;
					RectTransform rt = spawnedObject.transform.GetComponent<RectTransform>();
					rt.offsetMax = new Vector2(rt.offsetMax.x, 0);
					spawnedObject.transform.SetSiblingIndex(i + currentBodies.Count());

					avatarClothElements[i] = spawnedObject.GetComponent<Image>();
					avatarClothElements[i].GetComponent<AspectRatioFitter>().aspectRatio = (float)sprite.texture.width / (float)sprite.texture.height;
					avatarClothElements[i].enabled = true;
					LoadItemSprite(avatarClothElements[i], FindItemForId(currentClothes[i]));
					spawnAvatarObjects.Add(spawnedObject);
				}
			}
		}

		private void LoadCategoriesList()
		{
			LoadingPanel.instance.EnableDisableObject(true);

			CSRequestHelper csRequestHelper = new CSRequestHelper
			{
				Uri = RestApi.getAPI_DressUp_CategoriesAllShop(),
				Method = "GET",
				Headers = GameManager.instance.getGameData().buildAuthDict()
			};
			ClientServerManager.SendServerCall<DressUpCategoriesAllShop.RootObject>(csRequestHelper, response => {
				if (GameManager.instance.Response_IsLoggedOut(response))
					return;

				if (GameManager.instance.Response_HasErrors(response))
				{
					GameManager.instance.Response_ShowErrors("getAPI_DressUp_CategoriesAllShop", response);
					return;
				}

				categoriesAll = response;

				LoadCategoriesImages();
                mapCatKeyToId = new Dictionary<string, int>();
                for (int i = 0; i < categoriesAll.payload.bodies.Count; ++i)
                    mapCatKeyToId.Add(categoriesAll.payload.bodies[i].key, categoriesAll.payload.bodies[i].id);
                for (int i = 0; i < categoriesAll.payload.clothes.Count; ++i)
                    mapCatKeyToId.Add(categoriesAll.payload.clothes[i].key, categoriesAll.payload.clothes[i].id);
			}, true, false);
		}

		private void LoadItemsList()
		{
			LoadingPanel.instance.EnableDisableObject(true);

			CSRequestHelper csRequestHelper = new CSRequestHelper
			{
				Uri = RestApi.getAPI_DressUp_ItemsAllShop(),
				Method = "GET",
				Headers = GameManager.instance.getGameData().buildAuthDict()
			};
			ClientServerManager.SendServerCall<DressUpItemsAllShop.RootObject>(csRequestHelper, response => {
				if (GameManager.instance.Response_IsLoggedOut(response))
					return;

				if (GameManager.instance.Response_HasErrors(response))
				{
					GameManager.instance.Response_ShowErrors("getAPI_DressUp_ItemsAllShop", response);
					return;
				}

				itemsAllShop = response;
				LoadItemsImages();
			}, true, false);
		}

		private void LoadItemsImages()
		{
			LoadingPanel.instance.EnableDisableObject(true);

			Dictionary<string, Asset> cache = new Dictionary<string, Asset>();
			foreach (DressUpItemsAllShop.Item item in itemsAllShop.payload.items) {

				if (!cache.ContainsKey(item.media.icon))
					cache.Add(item.media.icon, new Asset {
						srcUrl = item.media.icon,
						isExpirable = false,
						forceLocalFileName = "icon_" + System.IO.Path.GetFileName(item.media.icon)
					});

				if (!cache.ContainsKey(item.media.image))
					cache.Add(item.media.image, new Asset {
						srcUrl = item.media.image,
						isExpirable = false,
						forceLocalFileName = "image_" + System.IO.Path.GetFileName(item.media.image)
					});
			}
			AssetCache.instance.EnqueueResAndWait(cache, OnItemImagesLoaded);
		}

		private void LoadCategoriesImages() {
			LoadingPanel.instance.EnableDisableObject(true);

			Dictionary<string, Asset> cache = new Dictionary<string, Asset>();
			foreach (DressUpCategoriesAllShop.Body item in categoriesAll.payload.bodies) {

				if (!cache.ContainsKey(item.icon))
					cache.Add(item.icon, new Asset {
						srcUrl = item.icon,
						isExpirable = false,
						forceLocalFileName = "icon_body_dressup_" + item.name
					});
			}
			foreach (DressUpCategoriesAllShop.Cloth item in categoriesAll.payload.clothes) {

				if (!cache.ContainsKey(item.icon))
					cache.Add(item.icon, new Asset {
						srcUrl = item.icon,
						isExpirable = false,
						forceLocalFileName = "icon_cloth_dressup_" + item.name
					});
			}
			AssetCache.instance.EnqueueResAndWait(cache, OnCatImagesLoaded);
		}

		private int downloadCnt;
		private void OnItemImagesLoaded(bool success)
		{
			LoadingPanel.instance.EnableDisableObject(false);
			if (!success) {
				GameManager.instance.Response_ErrorRetry(1, LoadItemsImages);
				return;
			}
			downloadCnt++;
			CheckDownloadComplete();
		}
		private void OnCatImagesLoaded(bool success)
		{
			if (!success) {
				GameManager.instance.Response_ErrorRetry(1, LoadCategoriesImages);
				return;
			}
			downloadCnt++;
			CheckDownloadComplete();
		}
		private void CheckDownloadComplete()
		{
			if (downloadCnt == 2)
            {
				//they hsould always have body type and body!
				int i = 0;
                for (; i < categoriesAll.payload.bodies.Count; )
                {
                    bool good = false;
					for (int j = 0; j < itemsAllShop.payload.items.Count; ++j)
                    {
						if (itemsAllShop.payload.items[j].item_category_id == categoriesAll.payload.bodies[i].id)
							good = true;
                    }
                    if (good)
                    {
                        ++i;
                    }
                    else
                    {
                        categoriesAll.payload.bodies.RemoveAt(i);
                    }
                }
                i = 0;
                for (; i < categoriesAll.payload.clothes.Count; )
                {
                    bool good = false;
                    for (int j = 0; j < itemsAllShop.payload.items.Count; ++j)
                    {
                        if (itemsAllShop.payload.items[j].item_category_id == categoriesAll.payload.clothes[i].id)
                            good = true;
                    }
                    if (good)
                    {
                        ++i;
                    }
                    else
                    {
                        categoriesAll.payload.clothes.RemoveAt(i);
                    }
                }
                LoadCurrentDressing();
				RefreshCategoriesView();

                LoadingPanel.instance.EnableDisableObject(false);
			}
		}

		private int GetCategoryIdByName(string catName)
		{
            int id;
            mapCatKeyToId.TryGetValue(catName, out id);
            return id;
		}
		private void LoadItemSprite(Image img, DressUpItemsAllShop.Item item)
		{
			if (item != null)
			{
				img.sprite = AssetCache.instance.LoadSprite(item.media.image);
				img.enabled = true;
			} else
			{
				img.enabled = false;
			}
		}

		private Item FindItemForId(int id)
		{
			for(int i = 0; i < itemsAllShop.payload.items.Count; ++i)
			{
				if (itemsAllShop.payload.items[i].id == id)
					return itemsAllShop.payload.items[i];
			}
			return null;
		}

		private string FindCategoryKeyForId(int id)
		{
			for (int i = 0; i < categoriesAll.payload.bodies.Count; ++i)
			{
				if (categoriesAll.payload.bodies[i].id == id)
					return categoriesAll.payload.bodies[i].key;
			}
			for (int i = 0; i < categoriesAll.payload.clothes.Count; ++i)
			{
				if (categoriesAll.payload.clothes[i].id == id)
					return categoriesAll.payload.clothes[i].key;
			}
			return null;
		}

		private Item FindAnyItemImageOf(string key)
		{
			for (int i = 0; i < categoriesAll.payload.bodies.Count; ++i)
			{
				if (categoriesAll.payload.bodies[i].key.Equals(key))
				{
					for (int j = 0; j < itemsAllShop.payload.items.Count; ++j)
					{
						DressUpItemsAllShop.Item item = itemsAllShop.payload.items[j];
						if (item.item_category_id == categoriesAll.payload.bodies[i].id)
						{
							return item;
						}
					}
				}
			}
			for (int i = 0; i < categoriesAll.payload.clothes.Count; ++i)
			{
				if (categoriesAll.payload.clothes[i].key.Equals(key))
				{
					for (int j = 0; j < itemsAllShop.payload.items.Count; ++j)
					{
						DressUpItemsAllShop.Item item = itemsAllShop.payload.items[j];
						if (item.item_category_id == categoriesAll.payload.clothes[i].id)
						{
							return item;
						}
					}
				}
			}
			return null;
		}



        private void RefreshCategoriesView()
        {
            GameObject clickSpawnedObject = Spawner.Spawn("ButtonItemCategory");
            Button button = clickSpawnedObject.GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => OnSpecialCategoryClick());

            Image buttonImage = clickSpawnedObject.GetComponent<Image>();
			buttonImage.sprite = Resources.Load<Sprite>("DressUp/outfit_v2");
			clickSpawnedObject.transform.SetSiblingIndex(0);
			clickSpawnedObject.transform.SetParent(panelItemTypeScrollRect.transform);
			clickSpawnedObject.transform.localScale = new Vector2(1, 1);
			clickSpawnedObject.transform.localPosition = Vector3.zero;
			spawnCategoriesObjects.Add(clickSpawnedObject);

			int i = 0;
            for (; i < categoriesAll.payload.bodies.Count; i++)
            {
                GameObject spawnedObject = Spawner.Spawn("ButtonItemCategory");
                Button clickButton = spawnedObject.GetComponent<Button>();
                var privateIndex = i;
                clickButton.onClick.RemoveAllListeners();
                clickButton.onClick.AddListener(() => OnCategoryBodyClick(privateIndex));

                Image image = spawnedObject.GetComponent<Image>();
				image.sprite = AssetCache.instance.LoadSprite(categoriesAll.payload.bodies[i].icon);
				spawnedObject.transform.SetSiblingIndex(i+1);
				spawnedObject.transform.SetParent(panelItemTypeScrollRect.transform);
				spawnedObject.transform.localScale = new Vector2(1, 1);
				spawnedObject.transform.localPosition = Vector3.zero;
				spawnCategoriesObjects.Add(spawnedObject);
			}
			for (int j = 0; j < categoriesAll.payload.clothes.Count; j++)
			{
				GameObject spawnedObject = Spawner.Spawn("ButtonItemCategory");
				Button clickButton = spawnedObject.GetComponent<Button>();
				var privateIndex = j;
				clickButton.onClick.RemoveAllListeners();
				clickButton.onClick.AddListener(() => OnCategoryClothClick(privateIndex));

				Image image = spawnedObject.GetComponent<Image>();
				image.sprite = AssetCache.instance.LoadSprite(categoriesAll.payload.clothes[j].icon);
				spawnedObject.transform.SetSiblingIndex(i + j + 1);
				spawnedObject.transform.SetParent(panelItemTypeScrollRect.transform);
				spawnedObject.transform.localScale = new Vector2(1, 1);
				spawnedObject.transform.localPosition = Vector3.zero;
				spawnCategoriesObjects.Add(spawnedObject);
			}
		}

		private void MarkCategoryAsCurrent(int cat_type, int index, bool isCurr)
		{
			if (cat_type == CAT_TYPE_BODY)
			{
				spawnCategoriesObjects[index+1].GetComponent<Image>().color = isCurr ? new Color(1.0f, 0.3216f, 0.0f) : Color.black;
			} else if (cat_type == CAT_TYPE_CLOTH)
			{
				spawnCategoriesObjects[categoriesAll.payload.bodies.Count() + index + 1].GetComponent<Image>().color = isCurr ? new Color(1.0f, 0.3216f, 0.0f) : Color.black;
			} else
			{
				spawnCategoriesObjects[0].GetComponent<Image>().color = isCurr ? new Color(1.0f, 0.3216f, 0.0f) : Color.black;
			}
		}
		private void OnCategoryBodyClick(int index)
        {
			if (!isDataLoaded)
				return;
			MarkCategoryAsCurrent(current_category_type, current_category_index, false);
			MarkCategoryAsCurrent(CAT_TYPE_BODY, index, true);

			arrowLeft.enabled = true;
			arrowRight.enabled = true;

			AudioManager.SharedInstance.PlayButtonClickedSound();
			current_category_index = index;
			current_category_id = categoriesAll.payload.bodies[index].id;
			current_category_type = CAT_TYPE_BODY;

			headerText.text = LocalizationManager.SharedInstance.GetValueForKey(categoriesAll.payload.bodies[index].name);

			Debug.Log("BODY category_id=" + current_category_id);

			clothItemsCanvasGroup.gameObject.SetActive(true);
			clothItemsCanvasGroup.alpha = 1;
			RefreshItemsView(current_category_id);
			ZoomOut();
		}

		private void OnCategoryClothClick(int index)
        {
			if (!isDataLoaded)
				return;
			MarkCategoryAsCurrent(current_category_type, current_category_index, false);
			MarkCategoryAsCurrent(CAT_TYPE_CLOTH, index, true);

			arrowRight.enabled = index < categoriesAll.payload.clothes.Count - 1;
			arrowLeft.enabled = true;
			AudioManager.SharedInstance.PlayButtonClickedSound();
			current_category_index = index;
			current_category_id = categoriesAll.payload.clothes[index].id;
			current_category_type = CAT_TYPE_CLOTH;

			headerText.text = LocalizationManager.SharedInstance.GetValueForKey(categoriesAll.payload.clothes[index].name);

			Debug.Log("CLOTH category_id=" + current_category_id);

			clothItemsCanvasGroup.gameObject.SetActive(true);
			clothItemsCanvasGroup.alpha = 1;
			RefreshItemsView(current_category_id);
			ZoomOut();
        }

        private void OnSpecialCategoryClick()
        {
			arrowRight.enabled = true;
			arrowLeft.enabled = false;
			MarkCategoryAsCurrent(current_category_type, current_category_index, false);
			MarkCategoryAsCurrent(CAT_TYPE_SPECIAL, 0, true);
			current_category_index = 0;
			AudioManager.SharedInstance.PlayButtonClickedSound();
			current_category_id = -1;
			current_category_type = CAT_TYPE_SPECIAL;

			headerText.text = LocalizationManager.SharedInstance.GetValueForKey("OUTFIT");

			clothItemsCanvasGroup.gameObject.SetActive(true);
			clothItemsCanvasGroup.alpha = 1;
			BuildOutfitItemsView();
			ZoomOut();
		}

		private void ClearItemObjects()
		{
			for (int i = 0; i < spawnItemsObjects.Count; i++)
			{
				Spawner.Destroy(spawnItemsObjects[i]);
			}
			spawnItemsObjects.Clear();
		}

		private void OnOutfitItemClick(int item_id, int x)
		{
			if (currentClothes.Contains(item_id) || currentBodies.Contains(item_id))
			{
				AddOrRemoveItemToAvatar(0, !IsClothById(item_id), item_id);
			} else
			{
				AddOrRemoveItemToAvatar(item_id, !IsClothById(item_id));
			}
		}
		//make a view that is all items owned: used for the "Outfit" category
		private void BuildOutfitItemsView()
		{
			currentCategoryId = 0;
			ClearItemObjects();

			int x = 0;
			for (; x < currentBodies.Count; ++x)
            {
                Item item = FindItemForId(currentBodies[x]);
				string name = FindCategoryKeyForId(item.item_category_id);
                if (name.Equals("BODIES_BODY") || name.Equals("BODIES_EYES")) continue;
				GameObject clickSpawnedObject = _AddItemToView(item, x);
				Button button = clickSpawnedObject.GetComponent<Button>();
				int item_id = item.id;
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(() => OnOutfitItemClick(item_id, x));
			}
			int offset = currentBodies.Count;
			for (int i = 0; i < currentClothes.Count; ++i)
			{
 				Item item = FindItemForId(currentClothes[i]);
				GameObject clickSpawnedObject = _AddItemToView(item, offset);
				offset++;
				Button button = clickSpawnedObject.GetComponent<Button>();
				int item_id = item.id;
				int item_i = i + currentBodies.Count();
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(() => OnOutfitItemClick(item_id, item_i));
			}
		}

        private void RefreshItemsView(int category_id)
		{
			currentCategoryId = category_id;

			ClearItemObjects();

			int offset = 0;
			for (int i = 0; i < itemsAllShop.payload.items.Count; i++)
			{
                Item item = itemsAllShop.payload.items[i];
                if (item.item_category_id != category_id)
					continue;

                GameObject clickSpawnedObject = _AddItemToView(item, offset++);

				Button button = clickSpawnedObject.GetComponent<Button>();
				int item_index = i;
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(() => OnItemClick(item_index));
			}
		}

		private GameObject _AddItemToView(DressUpItemsAllShop.Item item, int ix)
		{
			GameObject clickSpawnedObject = Spawner.Spawn("ButtonCloth");
			ButtonCloth button = clickSpawnedObject.GetComponent<ButtonCloth>();

			button.SetImage(AssetCache.instance.LoadSprite(item.media.icon));
			clickSpawnedObject.transform.SetSiblingIndex(ix++);
			clickSpawnedObject.transform.SetParent(panelClothSelectScrollRect.transform);
			clickSpawnedObject.transform.localScale = new Vector2(1, 1);
			clickSpawnedObject.transform.localPosition = Vector3.zero;
			button.Item = item;
			button.UpdateData(currentBodies.Contains(item.id) || currentClothes.Contains(item.id), itemsOwned.Contains(item.id));
			button.SetPrice(itemsOwned.Contains(item.id), item.price);
			spawnItemsObjects.Add(clickSpawnedObject);
			return clickSpawnedObject;
		}

		private void RefreshItemsView_Prices()
		{
			for (int i = 0; i < spawnItemsObjects.Count; i++)
			{
				GameObject spawnedObject = spawnItemsObjects[i];
				ButtonCloth button = spawnedObject.GetComponent<ButtonCloth>();
				DressUpItemsAllShop.Item item = button.Item;
				button.UpdateData(currentBodies.Contains(item.id) || currentClothes.Contains(item.id), itemsOwned.Contains(item.id));
				button.SetPrice(itemsOwned.Contains(item.id), item.price);
			}
		}

		private DressUpItemsAllShop.Item GetItemById(int item_id)
		{
			for (int i = 0; i < itemsAllShop.payload.items.Count(); ++i)
			{
				if (itemsAllShop.payload.items[i].id == item_id)
					return itemsAllShop.payload.items[i];
			}
			return null;
		}

		private bool IsClothById(int item_id)
		{
			var item = GetItemById(item_id);
			
			for (int i = 0; i < categoriesAll.payload.bodies.Count(); ++i)
			{
				if (categoriesAll.payload.bodies[i].id == item.item_category_id)
					return false;
			}
			return true;
		}

		private void OnItemClick(int x)
        {
			if (!isDataLoaded)
				return;
			AudioManager.SharedInstance.PlayButtonClickedSound();
			DressUpItemsAllShop.Item item = itemsAllShop.payload.items[x];
			if (currentBodies.Contains(item.id) || currentClothes.Contains(item.id))
			{
				return;
			} else if (itemsOwned.Contains(item.id))
			{
				AddOrRemoveItemToAvatar(item.id, !IsClothById(item.id));
			} else if (item.price == 0)
			{
				BuyItem(item.id, !IsClothById(item.id));
			} else
			{
				Sprite sprite = AssetCache.instance.LoadSprite(item.media.icon);
				int energy = GameManager.instance.getGameData().EnergyDaily + GameManager.instance.getGameData().EnergyPremium;
				if (energy < item.price)
				{
					isOpenChildObject = true;
					InAppPurchaseScreen.instance.OpenBankScreen(true);
					AnalyticsManager.SharedInstance.TrackContentEvent("bank");
				}
				else {
					DressUpPopupScreen.instance.DisplayPopupClickEvent(null, LocalizationManager.SharedInstance.GetValueForKey("PRICE_LABEL") + item.price.ToString(), (int btnResult) =>
					{
						if (btnResult == DressUpPopupScreen.DIALOG_OK)
							BuyItem(item.id, !IsClothById(item.id));
					}, sprite, null, LocalizationManager.SharedInstance.GetValueForKey("YES"), LocalizationManager.SharedInstance.GetValueForKey("CANCEL"));
				}
				return;
			}
        }

        public void CloseClickEvent()
		{
			AudioManager.SharedInstance.PlayButtonClickedSound();
			ChapterScreen.instance.EnableDisableObject(true);
			ChapterScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);

			rectTransform.DOAnchorPosY(hiddenPosition.y, 0.3f).SetEase(Ease.OutQuad);
			canvasGroup.DOFade(0, 0.5f);

			Invoke("WaitAndDisable", 0.75f);
		}

		public void WaitAndDisable()
		{
			EnableDisableObject(false);
			rectTransform.anchoredPosition = hiddenPosition;

			SaveCurrentDressupAndExit();
		}

		public void OnAvatarClick()
		{
			AudioManager.SharedInstance.PlayButtonClickedSound();
			Invoke("FadeOutItems", 0.3f);

			ZoomIn();
		}

		private void FadeOutItems()
		{
			if (clothItemsCanvasGroup.alpha == 1)
			{
				clothItemsCanvasGroup.DOFade(0, 0.2f).OnComplete(() => clothItemsCanvasGroup.gameObject.SetActive(false));
			}
		}

		private void ZoomIn()
		{
			isZoomIn = true;

			avatarRectTransform.DOScale(1, 0.3f);
			avatarRectTransform.DOAnchorPosY(zoomInPos.y, 0.3f).SetEase(Ease.OutQuad);
		}

		private void ZoomOut()
		{
			isZoomIn = false;

			avatarRectTransform.DOScale(0.7f, 0.3f).SetEase(Ease.Linear);
			avatarRectTransform.DOAnchorPosY(zoomOutPos.y, 0.3f).SetEase(Ease.Linear);
		}

		public void ResetData()
		{
			for (int i = 0; i < spawnItemsObjects.Count; i++)
			{
				Spawner.Destroy(spawnItemsObjects[i]);
			}
			spawnItemsObjects.Clear();

			for (int i = 0; i < spawnCategoriesObjects.Count; i++)
			{
				Spawner.Destroy(spawnCategoriesObjects[i]);
			}
			spawnCategoriesObjects.Clear();

			for (int i = 0; i < spawnAvatarObjects.Count; i++)
			{
				Spawner.Destroy(spawnAvatarObjects[i]);
			}
			spawnAvatarObjects.Clear();
		}

		public void ButtonZoomIn()
		{
			ZoomIn();
		}

		public void ButtonZoomOut()
		{
			ZoomOut();
		}

		public void ButtonZoomReleased()
		{
			avatarRectTransform.DOKill();
		}

		public void OnButtonNextCategory()
		{
			if (!isDataLoaded)
				return;
			switch (current_category_type)
            {
				case CAT_TYPE_SPECIAL: //special -> first body
					{
						OnCategoryBodyClick(0); //start off with first body
						break;
					}
				case CAT_TYPE_BODY: //body -> next body, or -> first cloth
					{
						if (current_category_index < categoriesAll.payload.bodies.Count()-1)
							OnCategoryBodyClick(current_category_index + 1);
						else if (current_category_index < categoriesAll.payload.bodies.Count() + categoriesAll.payload.clothes.Count() - 1)
							OnCategoryClothClick(0);
						break;
					}
				case CAT_TYPE_CLOTH: //cloth -> next cloth
					{
						if (current_category_index < categoriesAll.payload.clothes.Count()-1)
							OnCategoryClothClick(current_category_index+1);
						break;
					}
				default:
					break;
			}
		}

		public void OnButtonPrevCategory()
		{
			if (!isDataLoaded)
				return;
			switch (current_category_type)
			{
				case CAT_TYPE_BODY:
					if (current_category_index > 0)
						OnCategoryBodyClick(current_category_index - 1);
					else
						OnSpecialCategoryClick();
					break;
				case CAT_TYPE_CLOTH:
					if (current_category_index > 0)
						OnCategoryClothClick(current_category_index - 1);
					else
						OnCategoryBodyClick(categoriesAll.payload.bodies.Count() - 1);
					break;
				default:
					break;
			}
		}

		private void Update()
        {
#if UNITY_ANDROID || UNITY_STANDALONE
			// handle android botton keys
			if (Input.GetKeyDown(KeyCode.Escape) == true && isOpenChildObject == false && !IsInvoking("WaitAndDisable"))
				BackEvent();
#endif
		}

        private void BackEvent()
        {
			CloseClickEvent();
		}
	}
}
