/*
 * Wraps the server API on one shared HttpClient and keeps the signed-in user. Every call goes
 * through SendAsync, which attaches a Bearer token and a JSON body and throws on a non-success
 * status; the public methods catch that and return null or false instead. Logging in runs
 * OpenLoginUi, then GetUser with the cached token, and only then Login. Login stores the new token
 * through CacheManager, so a later start can restore the user. Fetched project lists are kept per
 * URL in memory and also written to the cache.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Wpf.Ui.Demo.Mvvm.CustomUi;
using Wpf.Ui.Demo.Mvvm.Models;

namespace Wpf.Ui.Demo.Mvvm.Helpers
{
    /// <summary>
    /// 服务端接口
    /// </summary>
    public class HttpUtils
    {
        private static readonly HttpUtils _instance = new HttpUtils();
        public static HttpUtils instance() => _instance;

        private const string TokenKey = "token";
        private readonly HttpClient _client = new HttpClient();

        /// <summary>
        /// 当前登录用户
        /// </summary>
        public User CurUser;

        private Dictionary<string, List<ProjectItem>> _projectListMap;
        /// <summary>
        /// 项目列表，键为列表地址；首次使用时创建，其余接口不必加载项目类型
        /// </summary>
        public Dictionary<string, List<ProjectItem>> ProjectListMap => _projectListMap ??= new Dictionary<string, List<ProjectItem>>();

        private async Task<string> SendAsync(HttpMethod method, string url, object body = null, string token = null)
        {
            using var request = new HttpRequestMessage(method, url);
            // An explicit token wins over the current user's. With neither, the request goes out
            // without an Authorization header.
            token ??= CurUser?.token;
            if (token != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            using var response = await _client.SendAsync(request);
            // A non-success status throws here, and each caller's catch turns that into its
            // failure value.
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// 获取项目列表；clearCache 为 false 时优先用已加载的列表，失败返回 null
        /// </summary>
        public async Task<List<ProjectItem>> GetProjects(string url, bool clearCache)
        {
            // With clearCache true the map is bypassed and the list refetched. A failed refetch
            // returns null and leaves the earlier entry in place.
            if (!clearCache && ProjectListMap.TryGetValue(url, out var cached))
            {
                return cached;
            }
            try
            {
                var list = JsonConvert.DeserializeObject<List<ProjectItem>>(await SendAsync(HttpMethod.Get, url));
                // A body of JSON null stores null here, and later calls with clearCache false
                // return that null from the map.
                ProjectListMap[url] = list;
                // The whole map, keyed by URL, is serialized under ProjectItems, so each fetch
                // rewrites every list held so far.
                CacheManager.instance().SaveToCache("ProjectItems", JsonConvert.SerializeObject(ProjectListMap));
                return list;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 热搜等配置，失败返回 null
        /// </summary>
        public async Task<JObject> GetComfyUIConfig()
        {
            try
            {
                return JObject.Parse(await SendAsync(HttpMethod.Get, GlobalData.ComfyuiInfo));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 当前用户，否则用缓存的 token 获取；不弹登录
        /// </summary>
        public async Task<User> GetUser()
        {
            if (CurUser != null) return CurUser;
            var token = CacheManager.instance().GetFromCache(TokenKey);
            // No cached token means not logged in, and no request is made.
            if (token == null) return null;
            try
            {
                // The token is passed explicitly because CurUser is still null here. On failure
                // CurUser stays null.
                CurUser = JsonConvert.DeserializeObject<User>(await SendAsync(HttpMethod.Get, GlobalData.UserUrl, null, token));
                return CurUser;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 用账号名登录，保存 token
        /// </summary>
        public async Task<User> Login(string name)
        {
            try
            {
                var user = JsonConvert.DeserializeObject<User>(await SendAsync(HttpMethod.Post, GlobalData.UserUrl, new { nickname = name }));
                // If the response is JSON null, CurUser becomes null and reading user.token
                // throws. The method then returns null without saving a token.
                CurUser = user;
                CacheManager.instance().SaveToCache(TokenKey, user.token);
                return user;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 未登录时弹出登录框；取消或登录失败返回 null
        /// </summary>
        public async Task<User> OpenLoginUi(ContentPresenter contentPresenter)
        {
            var user = await GetUser();
            if (user != null) return user;
            var loginUi = new LoginUi(contentPresenter);
            // Any result other than the primary button, such as cancelling or closing, ends the
            // flow without a request.
            if (await loginUi.ShowAsync() != ContentDialogResult.Primary) return null;
            return await Login(loginUi.UserName);
        }

        /// <summary>
        /// 发布（保存）项目
        /// </summary>
        public async Task<bool> PublishProject(ProjectItem item)
        {
            try
            {
                // The item is sent as JSON under the current user's token, and the response body
                // is ignored.
                await SendAsync(HttpMethod.Post, GlobalData.PublishProjectUrl, item);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
