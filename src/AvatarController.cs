/*
 * Loads player avatars as sprites. _Start takes a downloader (found on the "SocialAuth" object
 * when none is assigned), subscribes one completion handler, and seeds the shared StaticHelpers
 * avatars with a locally saved or default sprite. Global events carry a URL that starts a download
 * tagged "avatar" for the opponent or "myavatar" for the local player. The handler routes each
 * finished texture by that tag, and only the opponent's update raises "on_set_avatar".
 */
using System;
using UnityEngine;
using com.calroRix.VkUnityPlugin;
using ru.evrevex.logic;

public class AvatarController : AssignerBase, IAssigner {

	public Sprite DefaultAvatar;
	public com.calroRix.VkUnityPlugin.Downloader downl;
		
	#region implemented abstract members of AssignerBase
	
	public override void _Start ()
	{
		// vk downloader
		if (null == downl)
		{
			downl = GameObject.Find("SocialAuth").GetComponent<Downloader>();
		}
		
		// load my avatar
		downl.DownloadFinished += (object s1, DownloaderArgs e1) => {

			// Failed downloads are ignored, so the default sprites set below stay in place.
			if(string.IsNullOrEmpty(e1.www.error))
			{

				Texture2D texture = e1.www.texture;
				// A "myavatar" code does not start with "avatar", so the two branches never
				// overlap.
				if (e1.reqcode.StartsWith("avatar")) {
					StaticHelpers.OppAvatar = Sprite.Create(texture,
					                   new Rect(0,0,texture.width, texture.height),
					                   new Vector2(0.5f, 0.5f)
					                   );
					Controller.DoGlobalEvent(this, new LogicEventArgs(
						"on_set_avatar", StaticHelpers.OppAvatar
						));

				} else if (e1.reqcode.StartsWith("myavatar")) {
					StaticHelpers.MyAvatar = Sprite.Create(texture,
					                   new Rect(0,0,texture.width, texture.height),
					                   new Vector2(0.5f, 0.5f)
					                   );
				}
			} 
				
		};

		StaticHelpers.MyAvatar = StaticHelpers.LoadTextureFromFile("myava", DefaultAvatar);
		StaticHelpers.OppAvatar = DefaultAvatar;
		StaticHelpers.DefaultAvatar = DefaultAvatar;
		
		base._Start ();
	}
	
	#endregion
	
	#region implemented abstract members of AssignerBase
	
	protected override void HandleOnGlobalEvent (object sender, LogicEventArgs args)
	{
		switch(args.EventName) {
		case "on_download_opp_avatar":
			DownloadAvatar(args.Args[0]);
			break;
		case "on_download_my_avatar":
			DownloadMyAvatar(args.Args[0]);
			break;
		}
	}
		
	#endregion
	
	#region private methods
	
	private void DownloadAvatar(params object[] args)
	{
		string url = args[0] as string;
		// A missing, non-string or empty URL starts no download.
		if (!string.IsNullOrEmpty(url)) {
			downl.download(url, "avatar");
		}
	}

		private void DownloadMyAvatar(params object[] args)
	{
		string url = args[0] as string;
		if (!string.IsNullOrEmpty(url)) {
			downl.download(url, "myavatar");
		}
	}
	
	#endregion
	
}
