/*
 * Sends each exam step to the platform URL as a URL-encoded form when ExpStep is called through
 * the listener.
 */
using System.Collections.Generic;
using System.Net.Http;
using VallezaFramework;
using UnityEngine;

public class CloudPlatformSceneComponent : SceneComponent
{
    public string url;
    private static readonly HttpClient client = new();

    // Posts one exam step to the platform as a form, without holding up the frame.
    [AddListenerEvent]
    private async void ExpStep(string step, string score, string description, string totalScore)
    {
        var form = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            { "step", step }, { "score", score }, { "description", description }, { "totalScore", totalScore }
        });
        // The caller regains control at the first await and gets no result; a failed send or a
        // non-success status is only logged.
        try
        {
            (await client.PostAsync(url, form)).EnsureSuccessStatusCode();
        }
        catch (HttpRequestException e)
        {
            Debug.Log("成绩上传失败：" + e.Message);
        }
    }
}
