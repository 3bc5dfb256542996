/*
 * Integration tests that go through the HttpUtils and CacheFile singletons to the stub API server,
 * covering config parsing, login with token reuse, and poster caching.
 */
using Wpf.Ui.Demo.Mvvm.Helpers;
using Xunit;

// Against stubs/ApiServer, which tests/run.sh starts and points AIBOX_API / AIBOX_SHARE at.
public class ServiceTests
{
    [Fact]
    public async Task HotSearchListsFromConfig()
    {
        var config = await HttpUtils.instance().GetComfyUIConfig();
        foreach (var key in new[] { "cloud_hot_search", "ai_hot_search", "comfyui_hot_search", "reviewer_hot_search" })
        {
            // Each hot-search value is one string whose entries are joined by the ideographic
            // comma '、', and it must hold at least two entries.
            Assert.True(config[key].ToString().Split('、').Length > 1, key);
        }
    }

    [Fact]
    public async Task LoginKeepsTokenForGetUser()
    {
        // Clearing CurUser and the cache first means GetUser starts with no signed-in user and
        // returns null.
        HttpUtils.instance().CurUser = null;
        CacheManager.cleaCache();
        Assert.Null(await HttpUtils.instance().GetUser());
        Assert.Null(await HttpUtils.instance().Login(""));

        var user = await HttpUtils.instance().Login("测试用户");
        Assert.False(string.IsNullOrEmpty(user.token));
        Assert.Same(user, HttpUtils.instance().CurUser);

        // With CurUser cleared, GetUser must still find the user from the token that Login kept.
        HttpUtils.instance().CurUser = null;
        var again = await HttpUtils.instance().GetUser();
        Assert.Equal(user._id, again._id);
        Assert.Equal("测试用户", again.nickname);
    }

    [Fact]
    public async Task PosterCachedOnceAndBadUrlsSkipped()
    {
        var url = GlobalData.DefaultPoster;
        await CacheFile.instance().CacheFileAsync(url);
        var path = CacheFile.instance().GetCachedPath(url);
        Assert.EndsWith(".jpg", path);
        // FF D8 is the JPEG start-of-image marker, so the cached file holds the image bytes.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(path)[..2]);

        await CacheFile.instance().CacheFileAsync("");
        // An empty URL and a 404 must not throw, and nothing gets cached for them.
        await CacheFile.instance().CacheFileAsync(GlobalData.ApiHost + "/missing.jpg");
        Assert.Null(CacheFile.instance().GetCachedPath(GlobalData.ApiHost + "/missing.jpg"));
    }
}
