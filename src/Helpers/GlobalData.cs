using System;


namespace Wpf.Ui.Demo.Mvvm.Helpers
{
    /// <summary>
    /// 定义各种全局变量
    /// </summary>
    public static class GlobalData
    {
        /// <summary>
        /// 服务地址，环境变量 AIBOX_API 可改写
        /// </summary>
        static public readonly string ApiHost = Environment.GetEnvironmentVariable("AIBOX_API") ?? "https://api.service.example";

        /// <summary>
        /// Recomputed on every read, so the device identifier is built again each time. True only
        /// on the device whose identifier equals the fixed value below.
        /// </summary>
        public static bool UseUserCache
        {
            get
            {
                return MyUtils.instance().CreateDeviceIdentifier() == "11cfbe773ec3c34a0abccdc53a7f16a2a4683b5e18d4127c9dbc3a60134951b3"; 
            }
          
        }


        /// <summary>
        /// 机器0     海外
        /// 机器1     国内
        /// </summary>
        static public readonly int AppType = 0;


        /// <summary>
        /// 更新地址
        /// </summary>
        static public readonly string UpdateXML = ApiHost + "/update.xml";
        /// <summary>
        /// 阿里云组织
        /// </summary>
        static public readonly string OrganizationID = "YOUR_ORGANIZATION_ID";

        /// <summary>
        /// 分享地址，与apiFrpHost一致
        /// </summary> 
        static public readonly String ShareHost = Environment.GetEnvironmentVariable("AIBOX_SHARE") ?? "https://share.example";

        /// <summary>
        /// 穿透IP
        /// </summary>
        static public readonly string FrpIP = "203.0.113.10";

        /// <summary>
        /// 穿透域名
        /// </summary>
        static public readonly string FrpDomain = "tunnel.example";

        /// <summary>
        /// 获取穿透端口
        /// </summary>
        static public readonly string FrpRandomPort = "https://8081.tunnel.example/getRandomPort";

        /// <summary>
        /// 穿透密钥
        /// </summary>
        static public readonly String FrpToken = "YOUR_FRP_TOKEN";


        /// <summary>
        /// 发布者登录
        /// </summary>
        static public readonly string PublishUserUrl = ApiHost + "/publish/users";

        /// <summary>
        /// 发布者登录
        /// </summary>
        static public readonly string LoginWxUrl = ApiHost + "/publish/gzh/login";

 
        /// <summary>
        /// 用户登录
        /// </summary>
        static public readonly string UserUrl = ApiHost + "/users";
        /// <summary>
        /// 邀请列表/详情
        /// </summary>
        static public readonly string inviters = ApiHost + "/users/inviters";
        /// <summary>
        /// 退出账号
        /// </summary>
        static public readonly string UserLogout = ApiHost + "/users/logout";

        /// <summary>
        /// 获取项目列表
        /// </summary>
        static public readonly string Projects = ApiHost + "/projects";

        /// <summary>
        /// 发布项目
        /// </summary>
        static public readonly string PublishProjectUrl = ApiHost + "/publish/project";
        /// <summary>
        /// This host is fixed and not built from ApiHost, like pay, query_vip, bindWxUrl,
        /// FrpRandomPort and humanUrl. Setting AIBOX_API does not move any of them.
        /// </summary>
        static public readonly string PublishProjectUrlsAliyun = "https://v.tunnel.example/api/public/projects";

        /// <summary>
        /// 获取项目评论
        /// </summary>
        static public readonly string ProjectsReview = ApiHost + "/projects/review";

        /// <summary>
        /// 获取指定用户的项目发布列表
        /// </summary>
        static public readonly string ProjectsUser = ApiHost + "/publish/projects/user";
        /// <summary>
        /// 获取指定用户的总发布数量
        /// </summary>
        static public readonly string ProjectsNumUser = ApiHost + "/publish/projectsnum/user";

        /// <summary>
        /// 获取已购项目列表
        /// </summary>
        static public readonly string ProjectsBuy = ApiHost + "/projects/buy";

        // API 接口地址汇总
        /// <summary>
        /// 获取模型
        /// </summary>
        static public readonly string Models = ApiHost + "/models";
        /// <summary>
        /// 发布模型
        /// </summary>
        static public readonly string PublishModels = ApiHost + "/publish/models";

        /// <summary>
        /// Static initializers run in declaration order, so ApiHost and ShareHost must stay above
        /// every URL built from them. Otherwise the concatenation uses null and yields only the
        /// path, for example "/userconfig". All of these values are fixed when the type
        /// initializes, so changing AIBOX_API or AIBOX_SHARE later has no effect.
        /// </summary>
        static public readonly string UserConfig = ApiHost + "/userconfig";
        // 获取ComfyUI
        static public readonly string ComfyUI = ApiHost + "/comfyui";
        // 发布ComfyUI
        static public readonly string publish_ComfyUI = ApiHost + "/publish/comfyui";

        /// <summary>
        /// 共享显卡
        /// </summary>
        static public readonly string Gpu_Share = ApiHost + "/Gpu";
        // 佣金
        static public readonly string Commission = ApiHost + "/commission";
        // 提现
        static public readonly string Withdrawal = ApiHost + "/withdrawal";
        /// <summary>
        /// 文件上传
        /// </summary> 
        static public readonly string UploadFileUrl = ApiHost + "/file/upload";

        /// <summary>
        /// 用户支付宝记录
        /// </summary>
        static public readonly String userpayUrl = ApiHost + "/userpay";

        /// <summary>
        /// 轮询查询支付获取Token
        /// </summary>
        static public readonly String userpay_ispay = ApiHost + "/userpay/ispay";

        /// <summary>
        /// 查询是否已开通会员
        /// </summary>
        static public readonly String shopmember = ApiHost + "/userpay/shopmember";


        /// <summary>
        /// 软件默认Logo
        /// </summary>
        static public readonly string Logo = ApiHost + "/logo.png";
        /// <summary>
        /// 默认的项目封面
        /// </summary>
        static public readonly string DefaultPoster = ApiHost + "/DefaultPoster.jpg";

        /// <summary>
        /// Comfyui 环境安装数据源
        /// </summary>
        static public readonly string ComfyuiInfo = ShareHost + "/comfyui.json";

        /// <summary>
        /// 支付二维码
        /// </summary>
        static public readonly string pay = "https://pay.service.example/pay";
        /// <summary>
        /// 二维码扫码查询是否支付成功
        /// </summary>
        static public readonly string query_vip = "https://pay.service.example/pay_vip/query";

        /// <summary>
        /// 绑定微信公众号
        /// </summary>
        static public readonly string bindWxUrl = "https://pay.service.example/wx_bind/gzh/bindqr";


        /// <summary>
        /// 下载缓存
        /// </summary>
        static public readonly string CachePath = "AiBoxCache";

        /// <summary>
        /// 文生图H5页面
        /// </summary>
        public static readonly string h5Url = ShareHost + "/apps/index.html";


        /// <summary>
        /// 虚拟人物
        /// </summary>
        public static readonly string humanUrl = "https://v.tunnel.example/";

        /// <summary>
        /// 体验用户号
        /// </summary>
        public static readonly string EXPERIENCE_USER_ID = "677a4635b002129e5ee3a1c0";
    }
}
