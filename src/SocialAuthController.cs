using UnityEngine;
using ru.evrevex.http;
using ru.evrevex.logic;
using com.calroRix.VkUnityPlugin;
using BestHTTP;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using Facebook.Unity;
#if UNITY_ANDROID
using UnityEngine.Networking;
#endif
using ru.evrevex.nardi;

public class SocialAuthController :  GameComponentBase, IGameComponent {

    public VkApi vkapi;
    public FbApi fbapi;
    public Downloader downl;

    private bool vkAuthOk;
    private vkState vks;

    private enum vkState{ 
        auth,
        getData,
        wallPost
    }

	public override event DLogicEvent OnResult;

	// Use this for initialization
	void Start () {
        if (vkapi == null){
            vkapi = GameObject.Find("VkApi").GetComponent<VkApi>();
        }
        vkapi.VkAuthStateChanged += HandleVkAuthStateChanged;
        vkapi.VkResponseRecieved += HandleVkResponseRecieved;
        vkapi.VkDialogStateChanged += HandleVkDialogStateChanged;

        this.vkAuthOk = false;

        if (fbapi == null){
            fbapi = GameObject.Find("FbApi").GetComponent<FbApi>();
        }
        fbapi.FbAuthStateChanged += HandleFbAuthStateChanged;

        if (null == this.downl){
            downl = GetComponent<Downloader>();
        }

        // "myavatar" is the player's own picture; AvatarController takes "avatar" for the opponent's.
        downl.DownloadFinished += (s1, e1) => {            
            if (string.IsNullOrEmpty(e1.www.error) && e1.reqcode.StartsWith("myavatar") && e1.www.texture is Texture2D texture){
                StaticHelpers.MyAvatar = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
                StaticHelpers.SaveTextureToFile(texture, "myava");
            }
        };
	}
        
    void  HandleFbAuthStateChanged (object sender, string e){
        string[] param = e.Split(new char[]{'|'});
        switch (param[0]){
            case "auth":
                if (param[1] == "ok"){
                    Debug.LogError("FB AUTH OK");
                    fbapi.GetUserData();
                }
                else{
                    Debug.LogError("FB AUTH FAILED");
                    OnResult(this, new LogicEventArgs("EventAuthedFAILED"));
                }
                break;
            case "get_user_data":
                if (param[1] == "ok"){
                    FBDataModel fb_user_info = Newtonsoft.Json.JsonConvert.DeserializeObject<FBDataModel>(param[2], new Newtonsoft.Json.JsonSerializerSettings{
                       DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate 
                    });
                    PlayerPrefs.SetString("fb_user_info", Newtonsoft.Json.JsonConvert.SerializeObject(fb_user_info));
                    PlayerPrefs.Save();

                    if (!string.IsNullOrEmpty(fb_user_info.picture.data.url)){
                        downl.download(fb_user_info.picture.data.url, "myavatar");
                    }
                    OnResult(this, new LogicEventArgs("EventAuthed", new object[]{
                        param[2],
                        AuthType.FB
                    }));
                }
                else{
                    Debug.LogError("FB GET USER DATA FAILED");
                    OnResult(this, new LogicEventArgs("EventGetDataFAILED"));
                }
                break;
        }
    }

	// Update is called once per frame
	void Update () {

	}

    public void ShareFB(){
        fbapi.Share();
    }

    public void OnAuthenticate(string social){
        
    }

	public void AuthenticateVK(params object[] args){
        vks = vkState.auth;
        if (!vkapi.isValidToken()){
            vkapi.openDialogForlogin();
            vkAuthOk = false;
        }
        else {
            Debug.Log("VK >> AUTH VALID");
            vkAuthOk = true;
            VkGetUserData();
        }
	}

    public void ShareVK(){
        vks = vkState.wallPost;
        string message = "Зарики кидаем - выигрыш получаем!";
        string link = "https://game-group.example";
        string param_url = "https://api.vk.com/method/wall.post?owner_id=" + VkApi.currentToken.user_id + "&message=" + message + "&attachments=photo-50988178_364746745," + link + "&v=5.28&access_token=" + VkApi.currentToken.access_token;
        StartCoroutine(vkapi.Call(param_url, VkApiMethods.wall_post));
    }

    void HandleVkAuthStateChanged (object sender, VKAuthStateArgs e){
        Debug.Log(e.astate.autherrorHappened);
        if (!e.astate.autherrorHappened){
            Debug.Log("VK AUTH OK");
            vkAuthOk = true;
            VkGetUserData();
        }
        else{
            Debug.Log("VK AUTH FAILED");
            OnResult(this, new LogicEventArgs("EventAuthedFAILED"));
        }
    }

    private void VkGetUserData(){
        vks = vkState.getData;
        string param_url = "https://api.vk.com/method/users.get?user_id=" + VkApi.currentToken.user_id + "&fields=photo_200,sex,bdate,relation,personal,interests,occupation&v=5.28&access_token=" + VkApi.currentToken.access_token;
        StartCoroutine(vkapi.Call(param_url, VkApiMethods.users_get));
    }

    void HandleVkResponseRecieved (object sender, VkResponseArgs e){
        if (e.method == VkApiMethods.users_get && e.response != null && !doesResponseContainError(e.response)){
            VKDataModel vk_user = Newtonsoft.Json.JsonConvert.DeserializeObject<VKResponse>(e.response, new Newtonsoft.Json.JsonSerializerSettings{
               DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate 
            }).response[0];
            string vk_user_info = Newtonsoft.Json.JsonConvert.SerializeObject(vk_user);
            PlayerPrefs.SetString("vk_user_info", vk_user_info);
            PlayerPrefs.Save();

            if (!string.IsNullOrEmpty(vk_user.photo_200)){
                downl.download(vk_user.photo_200, "myavatar");
            }

            OnResult(this, new LogicEventArgs("EventAuthed", new object[]{
                vk_user_info,
                AuthType.VK
            }));
        }
        else if (e.method == VkApiMethods.users_get){
            Debug.LogError("VK >> GET USER DATA FAILED");
            OnResult(this, new LogicEventArgs("EventGetDataFAILED"));
        }
    }


    void HandleVkDialogStateChanged (object sender, DialogStateArgs e){
        if (e.isDialogOpened){

        }
        else{
            if (vks == vkState.auth && !vkAuthOk){
                Debug.LogError("VK >> HandleVkDialogStateChanged");
                OnResult(this, new LogicEventArgs("EventAuthedFAILED"));
            }
        }
    }

    public void AuthenticateFB(params object[] args){
        if (!FB.IsLoggedIn){
            fbapi.openDialogForlogin();
        }
        else{
            fbapi.loginOnFb();
        }
    }

    public void AuthenticateGPlus(params object[] args){
        InitSocial();
    }

    public void AuthenticateGameCenter(params object[] args){
        InitGC();
    }

	bool doesResponseContainError(string resp){
        ErrorContainer data = LitJson.JsonMapper.ToObject<ErrorContainer>(resp);
        Debug.Log("doesResponseContainError");
        if (data.error != null && !string.IsNullOrEmpty(data.error.error_code)){
            Debug.Log("HeyHey" + data.error.error_code + " " + data.error.error_msg);
            return true;
        }
        return false;
	}

    //authenticate a user or pops up a login UI 

    void InitSocial(){
        PlayGamesPlatform.Instance.Authenticate((successAuthenticate) => {
            Debug.Log("G+ successAuthenticate: " + successAuthenticate);
            if (successAuthenticate){
                PlayerPrefs.SetString("useravatarurl", string.Empty);
                StaticHelpers.MyAvatar = StaticHelpers.DefaultAvatar;
                var gp_avatar = new GPDataModel{
                    displayName = PlayGamesPlatform.Instance.localUser.userName,
                    id = PlayGamesPlatform.Instance.localUser.id,
                    image = new GPDataModelPicture{
                        url = PlayGamesPlatform.Instance.GetUserImageUrl()
                    }
                };
                PlayerPrefs.SetString("gp_user_info", Newtonsoft.Json.JsonConvert.SerializeObject(gp_avatar));
                PlayerPrefs.Save();
                if (gp_avatar.image.url.Length > 0){
                    new HTTPRequest(new System.Uri(gp_avatar.image.url), (req, resp) => {
                        if (resp == null || !resp.IsSuccess)
                            return;
                        Texture2D avatarTexture = resp.DataAsTexture2D;
                        StaticHelpers.MyAvatar = Sprite.Create(avatarTexture, new Rect(0, 0, avatarTexture.width, avatarTexture.height), new Vector2(0.5f, 0.5f), 100);
                    }).Send();
                }
                else{
                    StaticHelpers.MyAvatar = StaticHelpers.DefaultAvatar;
                }
                OnResult(this, new LogicEventArgs("EventAuthed", new object[]{
                    Newtonsoft.Json.JsonConvert.SerializeObject(gp_avatar),
                    AuthType.GPGS
                }));
            }
            else{
                OnResult(this, new LogicEventArgs("EventAuthedFAILED"));
            }
        });
    }

    void InitGC(){
        Social.Active.localUser.Authenticate((successAuthenticate) => {
            Debug.Log("GC successAuthenticate: " + successAuthenticate);
            if (successAuthenticate){
                var gc_avatar = new GCDataModel{
                    id = Social.localUser.id,
                    name = Social.localUser.userName
                };
                string gc_user_info = Newtonsoft.Json.JsonConvert.SerializeObject(gc_avatar);
                PlayerPrefs.SetString("gc_user_info", gc_user_info);
                PlayerPrefs.Save();

                Texture2D standardGCtex = Social.localUser.image;
                if (null != standardGCtex){
                    StaticHelpers.MyAvatar = Sprite.Create(standardGCtex, new Rect(0, 0, standardGCtex.width, standardGCtex.height), new Vector2(0.5f, 0.5f), 100);
                    StaticHelpers.SaveTextureToFile(standardGCtex, "myava");
                }

                OnResult(this, new LogicEventArgs("EventAuthed", new object[]{
                    gc_user_info,
                    AuthType.GC
                }));
            }
            else{
                OnResult(this, new LogicEventArgs("EventAuthedFAILED"));
            }
        });
    }

}
