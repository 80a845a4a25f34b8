/*
 * Sends gameplay analytics to a server and fetches leaderboards, keyed by a numeric user id kept
 * in PlayerPrefs. Awake loads the stored id, or 0 when none is stored, and Start calls LogLaunch,
 * whose reply can supply the id that every other request needs. Each request builds a JSON object,
 * encrypts its printed text with DGCipher into a single "params" form field, and POSTs it through
 * DGWWW to a path under Define.ServerUrl. A reply counts as successful only when it has
 * result_packet with status 0. Calls made while the id is still 0 send nothing, except LogScore,
 * which repeats the launch call instead.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DGAnalytics : DGSingleton<DGAnalytics>
{
    /// <summary>
    /// Set to true by the first LogSocialName call that passes its user id check, so later calls
    /// send nothing; being public, other code can reset or preset it.
    /// </summary>
    public bool isLoggedName = false;
    /// <summary>
    /// Server-assigned id; 0 means the device has not been registered yet, and every method below
    /// except LogLaunch checks for a value above 0.
    /// </summary>
    private int userId;

    public override void Awake()
    {
        // The base singleton setup runs first, then the saved id is read so it is available before
        // Start sends the launch log.
        base.Awake();
        userId = PlayerPrefs.GetInt(Define.KEY_USER_ID, 0);
    }

    private void Start()
    {
        LogLaunch();
    }

    void LogLaunch()
    {
        string url = string.Format("{0}{1}", Define.ServerUrl, "/analytics/log_launch");

        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("level", GameData.Instance.user.Stage);
        json.AddField("country", DGNative.Instance.UserLocaleCountryCode);
        // Dashes are removed and letters lowercased, so an identifier such as "AB-12-CD" is sent
        // as "ab1212cd"-style text without separators.
        json.AddField("device_id", SystemInfo.deviceUniqueIdentifier.Replace("-", string.Empty).ToLower());
        json.AddField("device_model", SystemInfo.deviceModel);
        // The platform value is a fixed string, not read from the running device.
        json.AddField("platform", "Google");
        json.AddField("device_os", SystemInfo.operatingSystem);
        json.AddField("os_version", DGNative.Instance.OSVersion);
        json.AddField("language", Application.systemLanguage.ToString());
        json.AddField("bundle_id", Application.identifier);
        json.AddField("app_version", Application.version);

        WWWForm form = new WWWForm();
        // The whole JSON payload travels encrypted in one field named "params"; the server sees no
        // other form fields.
        form.AddField("params", DGCipher.EncryptParam(json.Print()));

        DGWWW.Instance.POST(url, form, delegate (string response)
        {
            if (!string.IsNullOrEmpty(response))
            {
                JSONObject reply = new JSONObject(response);
                if (reply != null)
                {
                    // Only a reply whose result_packet status is 0 is trusted; any other status,
                    // an empty response, or a missing userId leaves the current id unchanged.
                    if (reply.HasField("result_packet") && reply["result_packet"]["status"].n == 0)
                    {
                        if (reply.HasField("userId"))
                        {
                            // The number is read as a JSON number and cast to int, so a fractional
                            // value would be truncated.
                            userId = (int)reply["userId"].n;
                            // Persisting the id means later launches start with userId above 0 and
                            // the gated logging calls work before this reply arrives.
                            PlayerPrefs.SetInt(Define.KEY_USER_ID, userId);

                            // The same id is attached to Crashlytics reports so crashes can be
                            // matched to this analytics user.
                            Fabric.Crashlytics.Crashlytics.SetUserIdentifier(userId.ToString());
                        }
                    }
                }
            }
        });
    }

    public void LogSocialName(string name)
    {
        // The flag is set before the request is sent, so a failed request still blocks any retry
        // in the same session.
        if (userId > 0 && isLoggedName == false)
        {
            isLoggedName = true;
            
            string url = string.Format("{0}{1}", Define.ServerUrl, "/analytics/set_social_name");

            JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("userId", userId);
            json.AddField("name", name);
            json.AddField("app_version", Application.version);
            json.AddField("bundle_id", Application.identifier);

            WWWForm form = new WWWForm();
            form.AddField("params", DGCipher.EncryptParam(json.Print()));

            DGWWW.Instance.POST(url, form, delegate (string response)
            {
                if (!string.IsNullOrEmpty(response))
                {
                    JSONObject reply = new JSONObject(response);
                    if (reply != null)
                    {
                        if (reply.HasField("result_packet") && reply["result_packet"]["status"].n == 0)
                        {
                        }
                    }
                }
            });
        }
    }

    /// <summary>
    /// Chooses the endpoint by mode: GameMode.Item goes to log_item_score, every other mode to
    /// log_classic_score.
    /// </summary>
    public void LogScore(int score, GameMode gameMode)
    {
        if (userId > 0)
        {
            string url = string.Empty;
            if (gameMode == GameMode.Item)
            {
                url = string.Format("{0}{1}", Define.ServerUrl, "/analytics/log_item_score");
            }
            else
            {
                url = string.Format("{0}{1}", Define.ServerUrl, "/analytics/log_classic_score");
            }

            JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("userId", userId);
            json.AddField("score", score);
            json.AddField("app_version", Application.version);
            json.AddField("bundle_id", Application.identifier);

            WWWForm form = new WWWForm();
            form.AddField("params", DGCipher.EncryptParam(json.Print()));

            DGWWW.Instance.POST(url, form, delegate (string response)
            {
                if (!string.IsNullOrEmpty(response))
                {
                    JSONObject reply = new JSONObject(response);
                    if (reply != null)
                    {
                        if (reply.HasField("result_packet") && reply["result_packet"]["status"].n == 0)
                        {
                        }
                    }
                }
            });
        }
        else
        {
            // Without an id the score is not sent; the launch call is repeated instead, so a later
            // score can be logged once the server returns an id.
            LogLaunch();
        }
    }

    /// <summary>
    /// Reports through callback(success, list, myRank, leaderboardMax); each failure path,
    /// including having no id yet, calls it with false, null, null and 0, and a null callback is
    /// simply skipped.
    /// </summary>
    public void GetLeaderboard(GameMode gameMode, int rangeFrom, Action<bool, List<RankModel>, RankModel, int> callback)
    {
        if (userId > 0)
        {
            string url = string.Format("{0}{1}", Define.ServerUrl, "/analytics/get_leaderboard");

            JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
            // The server receives the mode as the string "item" or "classic"; any mode other than
            // Item counts as classic.
            if (gameMode == GameMode.Item)
            {
                json.AddField("game_mode", "item");
            }
            else
            {
                json.AddField("game_mode", "classic");
            }
            json.AddField("userId", userId);
            // rangeFrom is passed through unchecked, so paging limits are decided by the server.
            json.AddField("range_from", rangeFrom);
            json.AddField("app_version", Application.version);
            json.AddField("bundle_id", Application.identifier);

            WWWForm form = new WWWForm();
            form.AddField("params", DGCipher.EncryptParam(json.Print()));

            DGWWW.Instance.POST(url, form, delegate (string response)
            {
                if (!string.IsNullOrEmpty(response))
                {
                    JSONObject reply = new JSONObject(response);
                    if (reply != null)
                    {
                        if (reply.HasField("result_packet") && reply["result_packet"]["status"].n == 0)
                        {
                            // Defaults used when the reply omits a section: myRank stays null, the
                            // list stays empty and leaderboardMax stays 0, yet success is still
                            // reported as true.
                            RankModel myRank = null;
                            List<RankModel> rankList = new List<RankModel>();
                            int leaderboardMax = 0;

                            #region my_rank;
                            if (reply.HasField("my_rank"))
                            {
                                JSONObject obj_my_rank = reply["my_rank"];

                                // JsonUtility maps the JSON keys onto RankModel's serializable
                                // fields by name; keys without a matching field are ignored.
                                myRank = JsonUtility.FromJson<RankModel>(obj_my_rank.ToString());
                            }
                            #endregion my_rank;

                            #region leaderboard;
                            // The leaderboard field must be a JSON array; an object or number
                            // under that key is ignored and the list stays empty.
                            if (reply.HasField("leaderboard") && reply["leaderboard"].IsArray)
                            {
                                for (int i = 0; i < reply["leaderboard"].Count; i++)
                                {
                                    JSONObject entry = reply["leaderboard"][i];
                                    RankModel rank = JsonUtility.FromJson<RankModel>(entry.ToString());
                                    // Entries that deserialize to null are skipped, so the list
                                    // can be shorter than the array it came from.
                                    if (rank != null)
                                    {
                                        rankList.Add(rank);
                                    }
                                }
                            }
                            #endregion leaderboard;

                            #region leaderboardMax;
                            // leaderboardMax is accepted only when it is a number, and is cast to
                            // int.
                            if (reply.HasField("leaderboardMax") && reply["leaderboardMax"].IsNumber)
                            {
                                leaderboardMax = (int)reply["leaderboardMax"].n;
                            }
                            #endregion leaderboardMax;

                            if (callback != null)
                            {
                                callback(true, rankList, myRank, leaderboardMax);
                            }
                        }
                        else
                        {
                            if (callback != null)
                            {
                                callback(false, null, null, 0);
                            }
                        }
                    }
                    else
                    {
                        if (callback != null)
                        {
                            callback(false, null, null, 0);
                        }
                    }
                }
                else
                {
                    if (callback != null)
                    {
                        callback(false, null, null, 0);
                    }
                }
            });
        }
        else
        {
            if (callback != null)
            {
                callback(false, null, null, 0);
            }
        }
    }

    public void LogLevel(int level, int moveLeft, bool isCleared)
    {
        if (userId > 0)
        {
            // Sends the level number, moves remaining and clear flag; the reply is ignored, so
            // failures go unnoticed.
            string url = string.Format("{0}{1}", Define.ServerUrl, "/analytics/log_level");

            JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("userId", userId);
            json.AddField("level", level);
            json.AddField("moveLeft", moveLeft);
            json.AddField("isCleared", isCleared);
            json.AddField("app_version", Application.version);
            json.AddField("bundle_id", Application.identifier);

            WWWForm form = new WWWForm();
            form.AddField("params", DGCipher.EncryptParam(json.Print()));

            DGWWW.Instance.POST(url, form, delegate (string response)
            {
            });
        }
    }

    public void LogSpentCredits(int level, string item, int credit)
    {
        if (userId > 0)
        {
            // Spent-credit logs carry userId, level, item and credit only; no app_version or
            // bundle_id is added, and the reply is ignored.
            string url = string.Format("{0}{1}", Define.ServerUrl, "/analytics/log_spent_credit");

            JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("userId", userId);
            json.AddField("level", level);
            json.AddField("item", item);
            json.AddField("credit", credit);

            WWWForm form = new WWWForm();
            form.AddField("params", DGCipher.EncryptParam(json.Print()));

            DGWWW.Instance.POST(url, form, delegate (string response)
            {
            });
        }
    }

    public void LogConsumeItem(int level, string item)
    {
        if (userId > 0)
        {
            // Item-use logs carry userId, level and item; like the other fire-and-forget calls,
            // nothing is sent while userId is 0.
            string url = string.Format("{0}{1}", Define.ServerUrl, "/analytics/log_consume_item");

            JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("userId", userId);
            json.AddField("level", level);
            json.AddField("item", item);

            WWWForm form = new WWWForm();
            form.AddField("params", DGCipher.EncryptParam(json.Print()));

            DGWWW.Instance.POST(url, form, delegate (string response)
            {
            });
        }
    }
}
