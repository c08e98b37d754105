using UnityEngine;
using System.Collections;
using System;
using UnityEngine.SceneManagement;
using System.IO;

public class Share : MonoBehaviour {

    /// <summary>
    /// Sent as the intent's EXTRA_SUBJECT.
    /// </summary>
    private string subject = "Join new game http://play.google.com/store/apps/details?id=com.mitara.stickmanwar";
    static string AndroidLink = "http://play.google.com/store/apps/details?id=com.mitara.stickmanwar";
    static string iOSLink = string.Empty;
    string imageName = "Promo_1024x500";

    public void Send() {
        OnAndroidTextSharingClick();
    }

    void OnAndroidTextSharingClick() {
        StartCoroutine(ShareAndroidText());
    }

    IEnumerator ShareAndroidText() {

        yield return new WaitForEndOfFrame();

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");

        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "image/*");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);


        Texture2D MyImage = Resources.Load(imageName) as Texture2D;
        // EncodeToPNG needs the texture to be readable.
        byte[] bytes = MyImage.EncodeToPNG();
        // A fixed file name, so each share overwrites the previous image.
        string path = Application.persistentDataPath + "/MyImage.png";
        File.WriteAllBytes(path, bytes);

        var uriClass = new AndroidJavaClass("android.net.Uri");
        var fileClass = new AndroidJavaClass("java.io.File");
        var fileObject = new AndroidJavaObject("java.io.File", path);
        var uriObject = uriClass.CallStatic<AndroidJavaObject>("fromFile", fileObject);
        bool fileExist = fileObject.Call<bool>("exists");
        Debug.Log (string.Format("File exist : {0}", fileExist));
        // The image is attached only if the file was written.
        if (fileExist) {
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        }
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
    }

    void OniOSTextSharingClick() {
    }
}
