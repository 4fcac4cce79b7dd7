/*
 * Fetches remote images as Unity textures through three layers: an in-memory texture cache keyed
 * by URL, files saved under the app's persistent data folder, and a coroutine download with
 * retries. GetImage checks the cache first, then disk, and only downloads when neither has the
 * image; a downloaded image is written to disk and cached before the callback runs. Per-URL
 * last-usage times are kept in a dictionary stored as JSON through the persistence service. On
 * construction, files whose URL was last used more than 96 hours ago are deleted.
 */
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.MergeDragons;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class CRMImageDownloader
{
    /// <summary>
    /// Persistence key under which the URL-to-last-usage dictionary is stored as JSON.
    /// </summary>
    private const string PERSISTENCY_KEY__LAST_USAGE = "crm_images_last_usages";
    private const int MAX_ATTEMPT = 3;
    private const string IMAGE_FOLDER_PATH = "/CRMImages/";
    private const int IMAGE_COOLDOWN_HOURS = 96;

    private IPersistencyService persistencyService;
    /// <summary>
    /// Maps image URL to the UTC time it was last cached or released; it is written back to
    /// persistence only in RemoveFromCache.
    /// </summary>
    private Dictionary<string, DateTime> lastUsages;
    private readonly Dictionary<string, Texture2D> textureCache = new Dictionary<string, Texture2D>();
    /// <summary>
    /// Keyed by file name, not URL, so two URLs with the same last path segment share one counter.
    /// </summary>
    private Dictionary<string, int> downloadAttempts = new Dictionary<string, int>();

    /// <summary>
    /// Loads the usage times before pruning, because DeleteUnusedTextures reads them to decide
    /// which files to remove.
    /// </summary>
    public CRMImageDownloader(IPersistencyService persistencyService)
    {
        this.persistencyService = persistencyService;
        lastUsages = LoadLastUsageDictionary();
        DeleteUnusedTextures();
    }

    /// <summary>
    /// Calls success with a texture that stays owned by the cache; callers release it through
    /// RemoveFromCache rather than destroying it themselves.
    /// </summary>
    public void GetImage(string url, Action<Texture2D> success)
    {
        if (textureCache.ContainsKey(url))
        {
            success?.Invoke(textureCache[url]);
            return;
        }

        string imageName = GetImageNameFromURL(url);
        string imagePath = GetImagePath(imageName);

        // Each call resets the retry counter, so every request gets the full set of download
        // attempts.
        if (!downloadAttempts.ContainsKey(imageName))
        {
            downloadAttempts.Add(imageName, 0);
        }
        else
        {
            downloadAttempts[imageName] = 0;
        }

        if (GGFileHandler.Exists(imagePath))
        {
            var texture = LoadImageFromDisk(imagePath);
            // If the file exists but cannot be read, neither the callback nor a download happens.
            if (texture != null)
            {
                AddToCache(url, texture);
                success?.Invoke(texture);
            }

            return;
        }

        Action<Texture2D> onDownload = (texture) =>
        {
            string name = GetImageNameFromURL(url);
            SaveImageToDisk(GetImagePath(name), texture);
            AddToCache(url, texture);
            // Reads back from the cache instead of passing texture, because AddToCache destroys
            // texture when the URL was already cached.
            success?.Invoke(textureCache[url]);
        };

        SceneAttachment.AttachCoroutine(DownloadImage(url, onDownload));
    }

    /// <summary>
    /// Destroys the cached texture and stamps the URL's last usage with the current time, so the
    /// 96-hour expiry counts from release.
    /// </summary>
    public void RemoveFromCache(string imageURL)
    {
        if (textureCache.ContainsKey(imageURL))
        {
            UnityEngine.Object.Destroy(textureCache[imageURL]);
            textureCache.Remove(imageURL);

            if (lastUsages.ContainsKey(imageURL))
            {
                lastUsages[imageURL] = DateTime.UtcNow;
            }
            else
            {
                lastUsages.Add(imageURL, DateTime.UtcNow);
            }

            PersistLastUsageDictionary();
        }
    }

    /// <summary>
    /// A duplicate add keeps the first texture and destroys the new one, but either way the URL's
    /// usage time is refreshed.
    /// </summary>
    private void AddToCache(string url, Texture2D texture2D)
    {
        if (!textureCache.ContainsKey(url))
        {
            textureCache.Add(url, texture2D);
        }
        else
        {
            UnityEngine.Object.Destroy(texture2D);
        }

        if (lastUsages.ContainsKey(url))
        {
            lastUsages[url] = DateTime.UtcNow;
        }
        else
        {
            lastUsages.Add(url, DateTime.UtcNow);
        }
    }

    private Dictionary<string, DateTime> LoadLastUsageDictionary()
    {
        var serializedDictionary = persistencyService.GetString(PERSISTENCY_KEY__LAST_USAGE, string.Empty);

        // An empty or missing entry yields a fresh empty dictionary.
        if (string.IsNullOrEmpty(serializedDictionary))
        {
            return new Dictionary<string, DateTime>();
        }

        return JsonConvert.DeserializeObject<Dictionary<string, DateTime>>(serializedDictionary);
    }

    private void PersistLastUsageDictionary()
    {
        var serializedDictionary = JsonConvert.SerializeObject(lastUsages);
        persistencyService.SetString(PERSISTENCY_KEY__LAST_USAGE, serializedDictionary, true);
    }

    private void DeleteUnusedTextures()
    {
        List<string> deleteAbles = new List<string>();
        foreach (var item in lastUsages)
        {
            // For example, an entry last used 100 hours ago exceeds 96 and its file is deleted,
            // while one used 90 hours ago is kept.
            if ((DateTime.UtcNow - item.Value).TotalHours > IMAGE_COOLDOWN_HOURS)
            {
                string imageName = GetImageNameFromURL(item.Key);
                DeleteImageFromDisk(GetImagePath(imageName));
                deleteAbles.Add(item.Key);
            }
        }

        // Removal happens in a second pass because a Dictionary cannot be modified while it is
        // being enumerated.
        foreach (var item in deleteAbles)
        {
            lastUsages.Remove(item);
        }
        deleteAbles.Clear();
    }

    /// <summary>
    /// Returns the text after the last slash, for example "a/b/c.png" gives "c.png", or the whole
    /// string when there is no slash.
    /// </summary>
    private string GetImageNameFromURL(string url)
    {
        string[] strings = url.Split('/');
        return strings[strings.Length - 1];
    }

    private string GetImageFolder()
    {
        return $"{Application.persistentDataPath}{IMAGE_FOLDER_PATH}";
    }

    private string GetImagePath(string fileName)
    {
        return GetImageFolder() + fileName;
    }

    private void SaveImageToDisk(string path, Texture2D texture2D)
    {
        if (!GGFileHandler.ExistsFolder(GetImageFolder()))
        {
            GGFileHandler.CreateFolder(GetImageFolder());
        }
        // For images with an unrecognised extension, no case matches, so nothing is written to
        // disk and the next GetImage downloads again.
        switch (GetExtensionOfImage(path))
        {
            case ImageExtension.PNG:
                GGFileHandler.Write(path, texture2D.EncodeToPNG());
                break;
            case ImageExtension.JPG:
                GGFileHandler.Write(path, texture2D.EncodeToJPG());
                break;
        }
    }

    private ImageExtension GetExtensionOfImage(string path)
    {
        // For example, ".../CRMImages/banner.JPG" gives "banner.JPG", then "JPG", and it matches
        // case-insensitively as JPG.
        var pathSections = GetImageNameFromURL(path).Split('.');
        var extension = pathSections[pathSections.Length - 1];

        if (extension.ToLower().Equals("png"))
        {
            return ImageExtension.PNG;
        }
        else if (extension.ToLower().Equals("jpg"))
        {
            return ImageExtension.JPG;
        }

        return ImageExtension.UNKNOWN;
    }

    private void DeleteImageFromDisk(string path)
    {
        if (GGFileHandler.Exists(path))
        {
            GGFileHandler.Delete(path);
        }
    }

    private Texture2D LoadImageFromDisk(string path)
    {
        if (GGFileHandler.Exists(path))
        {
            var data = GGFileHandler.Read(path);
            if (data == null)
            {
                return null;
            }

            // The 1x1 size is a placeholder; Texture2D.LoadImage resizes the texture to the
            // decoded image.
            Texture2D tex2D = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            tex2D.LoadImage(data);

            return tex2D;
        }
        else
        {
            return null;
        }
    }

    private IEnumerator DownloadImage(string url, Action<Texture2D> onComplete)
    {
        string imageName = GetImageNameFromURL(url);

        // The counter is incremented before the request, so the first failure sees 1.
        downloadAttempts[imageName]++;

        using (var www = new WWW(url))
        {
            yield return www;

            float timeoutTimer = 0;
            bool isTimeoutError = false;
            while (!www.isDone)
            {
                // The wait is counted as summed frame time in seconds, so it gives up after about
                // 15 seconds.
                if (timeoutTimer > 15)
                {
                    isTimeoutError = true;
                    break;
                }

                timeoutTimer += Time.deltaTime;
                yield return null;
            }

            if (!string.IsNullOrEmpty(www.error) | isTimeoutError)
            {
                Debug.LogFormat("Cannot download offer image! Reason: {0}", !isTimeoutError ? www.error : "Timeout");
                // Retries while the count is at most 3, waiting (attempts + 1) squared seconds: 4
                // after the first failure, 9 after the second, 16 after the third; a fourth
                // failure stops without calling onComplete.
                if (downloadAttempts[imageName] <= MAX_ATTEMPT)
                {
                    float timer = 0;

                    while (timer < Mathf.Pow(downloadAttempts[imageName] + 1, 2))
                    {
                        timer += Time.deltaTime;
                        yield return null;
                    }

                    // Each retry starts a new coroutine that increments the same counter.
                    SceneAttachment.AttachCoroutine(DownloadImage(url, onComplete));
                }
            }
            else
            {
                Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                www.LoadImageIntoTexture(texture);
                onComplete?.Invoke(texture);
            }
        }
    }
}
