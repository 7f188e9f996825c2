using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FenleMex
{
    public class MoreGamesPanelController : MonoBehaviour
    {
        #region Inspector Variables

        public EventSystem eventSystem;

        public RawImage headerImage;
        public RectTransform rootPanel;
        public RectTransform scrollContent;
        public RectTransform scrollContentStartPosition;
        public RectTransform initPosition;
        public RectTransform startPosition;
        public RectTransform headerButtomPosition;
        public RectTransform scrollRectPosition;
        public GameBox gameBox;
        public GameObject quitButton;
        public Text headerText;
        public MoreGamesDataDownloader dataDownloader;
        #endregion

        Action<Texture2D> headerImageResults = delegate { };
        public Action showPanelEvent = delegate { };
        public Action hidePanelEvent = delegate { };
        public Canvas canvas;
        public List<GameBox> gameBoxList;
        List<CameraConfig> cameraList = new List<CameraConfig>();
        RectTransform gameBoxRectTransform;
        float startMinusInit;
        float positionY;
        bool activeShow = false;
        bool jsonReadSuccess;
        ScreenOrientation orientation;
        bool activeQuitButton;
        static MoreGamesPanelController instance;

        public static MoreGamesPanelController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<MoreGamesPanelController>();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        void Awake()
        {
            canvas.enabled = false;
            MoreGamesSettings.LoadSettings();
            instance = this;
            if (MoreGamesSettings.unityGui)
            {
                Destroy(eventSystem.gameObject);
            }
            dataDownloader.jsonReadSuccess += JsonReadSuccess;
            headerImageResults += headerImageDownloaded;
        }


        void JsonReadSuccess()
        {
            jsonReadSuccess = true;
            if(dataDownloader.headerImageData == null)
            {
                dataDownloader.DownloadImageAsTexture(dataDownloader.headerImageLink, headerImageResults);
            }
            else
            {
                Texture2D tmpTexture = dataDownloader.ConvertBase64ToTexture(dataDownloader.headerImageData, headerImage.GetComponent<RectTransform>());
                if (tmpTexture != null)
                {
                    headerImage.texture = tmpTexture;
                    headerText.gameObject.SetActive(false);

                }
                else
                {
#if UNITY_EDITOR
                    Debug.Log("Trying download as link");
#endif
                    dataDownloader.DownloadImageAsTexture(dataDownloader.headerImageLink, headerImageResults);
                }
            }

            headerText.text = dataDownloader.headerText;
            if (activeShow)
            {
                activeShow = false;
                Show();
            }

        }
        void headerImageDownloaded(Texture2D texture)
        {
            if (texture != null)
            {
                headerImage.texture = texture;
                headerText.gameObject.SetActive(false);
            }
        }

        void Start()
        {

            orientation = Screen.orientation;
            cameraList.Clear();
            foreach (Camera camera in FindObjectsOfType<Camera>())
            {
                cameraList.Add(new CameraConfig(camera));
            }

            RectTransform rect = gameBox.GetComponent<RectTransform>();
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, startPosition.rect.height);


            canvas.enabled = true;
            StartCoroutine(SetActiveFalse());
        }

        IEnumerator DebugStart()
        {
            yield return new WaitForSeconds(3);
            Show();
        }
        void CreateAllGameBoxData()
        {
            gameBoxList = new List<GameBox>();

            AutoScaleAndMoving();
            for (int i = 0; i < dataDownloader.gameBoxDataList.Count; i++)
            {
                CreateGameBox(i);

            }
            dataDownloader.DowloadGameBoxTexture(0);

        }

        IEnumerator SetActiveFalse()
        {
            gameBox.gameObject.SetActive(false);
            yield return null;
            rootPanel.gameObject.SetActive(false);
        }



        void CreateGameBox(int id)
        {
            GameBox box = Instantiate(gameBox);
            gameBoxRectTransform = box.gameObject.GetComponent<RectTransform>();
            gameBoxRectTransform.SetParent(scrollContent.gameObject.transform);
            gameBoxRectTransform.offsetMax = new Vector2(startPosition.offsetMax.x, gameBoxRectTransform.offsetMax.y);
            gameBoxRectTransform.offsetMin = new Vector2(startPosition.offsetMin.x, gameBoxRectTransform.offsetMin.y);
            box.Initialize(dataDownloader.gameBoxDataList[id]);
            box.gameObject.name = "Game Box " + id;
            GameBoxAutoScaleAndMoving(box);
            gameBoxList.Add(box);
        }

        public void GameBoxAutoScaleAndMoving(GameBox gameBox)
        {

            gameBox.gameObject.transform.position = new Vector3(startPosition.transform.position.x, positionY, startPosition.transform.position.z);
            positionY -= gameBoxRectTransform.rect.height + startMinusInit / 4;
            gameBox.gameObject.SetActive(true);
            gameBox.gameDescription.fontSize = (int)(gameBox.gameDescription.GetComponent<RectTransform>().GetHeight() / 3);
        }

        void AutoScaleAndMoving()
        {
            //скейл большого конетйнера
            scrollContent.SetSize(new Vector2(scrollContent.GetWidth(), scrollRectPosition.GetHeight()));
            scrollContentStartPosition.SetSize(new Vector2(scrollContentStartPosition.GetWidth(), scrollRectPosition.GetHeight()));
            scrollContent.GetComponent<OverrideAnchor>().ApplyAnchorSettings();
            scrollContentStartPosition.GetComponent<OverrideAnchor>().ApplyAnchorSettings();

            startMinusInit = Mathf.Abs(initPosition.transform.localPosition.y - startPosition.transform.localPosition.y);
            gameBox.gameObject.SetActive(true);
            rootPanel.gameObject.SetActive(true);
            gameBoxRectTransform = gameBox.gameObject.GetComponent<RectTransform>();
            scrollContent.SetSize(new Vector2(scrollContent.GetWidth(), dataDownloader.gameBoxDataList.Count * (gameBoxRectTransform.GetHeight() + startMinusInit / 4) + startMinusInit));
            scrollContentStartPosition.SetSize(new Vector2(scrollContent.GetWidth(), scrollContent.GetHeight()));
            scrollRectPosition.SetTopPosition(headerButtomPosition.position);
            gameBox.gameObject.SetActive(false);
            positionY = startPosition.transform.position.y;
        }

        public void StartDataDownload()
        {

            dataDownloader.DownloadJSONData();
        }

        public bool IsShowPanel()
        {
            return rootPanel.gameObject.activeInHierarchy;
        }
        public void Show()
        {
            activeQuitButton = false;
            if (!jsonReadSuccess)
            {
                activeShow = true;
            }
            else
            {
                showPanelEvent.Invoke();
                if (!MoreGamesSettings.unityGui)
                {
                    for (int i = 0; i < cameraList.Count; i++)
                    {
                        cameraList[i].enabled = cameraList[i].camera.gameObject.activeSelf;
                        cameraList[i].camera.gameObject.SetActive(false);
                    }
                }
                rootPanel.gameObject.SetActive(true);
                if (gameBoxList == null || gameBoxList.Count < 1)
                {
                    CreateAllGameBoxData();
                }

                foreach (GameBox box in gameBoxList)
                {
                    GUIEffects boxGUIEffect = box.gameObject.GetComponent<GUIEffects>();
                    if (boxGUIEffect)
                    {
                        Destroy(boxGUIEffect);
                    }

                    boxGUIEffect = box.gameObject.AddComponent<GUIEffects>();
                    boxGUIEffect.isRandom = true;
                }
                GUIEffects quitGUIEffect = quitButton.GetComponent<GUIEffects>();
                if (quitGUIEffect)
                {
                    Destroy(quitGUIEffect);
                }

                quitGUIEffect = quitButton.AddComponent<GUIEffects>();
                quitGUIEffect.isRandom = true;



                StartCoroutine(ActiveQuitButton());
            }

        }
        IEnumerator ActiveQuitButton()
        {
            yield return new WaitForSeconds(2);
            activeQuitButton = true;
        }
        #region Button OnClick Events
        public void Hide()
        {
            if (!activeQuitButton)
            {
                return;
            }
            if (!MoreGamesSettings.unityGui)
            {
                for (int i = 0; i < cameraList.Count; i++)
                {
                    cameraList[i].camera.gameObject.SetActive(cameraList[i].enabled);
                }
            }
            rootPanel.gameObject.SetActive(false);
            activeQuitButton = false;
            hidePanelEvent.Invoke();
        }

        public void OpenUrl(int id)
        {
            switch (id)
            {
                case 0:
                    break;
                case 1:
                    Application.OpenURL("http://publisher.example/");
                    break;
                default:
                    break;
            }
        }
        #endregion
        public bool isSuccessDataDonloaded()
        {
            return jsonReadSuccess;
        }
        void Update()
        {
            if (Screen.orientation != orientation && rootPanel.gameObject.activeInHierarchy)
            {

                orientation = Screen.orientation;
                StartCoroutine(RefreshOrientation());

            }
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                Hide();
            }
        }
        IEnumerator RefreshOrientation()
        {
            yield return new WaitForSeconds(0.6f);
            AutoScaleAndMoving();
            foreach (GameBox gameBox in gameBoxList)
            {
                GameBoxAutoScaleAndMoving(gameBox);
            }

            yield break;
        }
    }
}
