/*
 * Declares shared framework enums and the interfaces used as session and module-configuration
 * hooks.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;

namespace SolraDex.ezWeb {
    public enum Status {
        RUN,
        STOP,
    }
    public interface ISessionHandler {
        void Start();
        void End();
    }
    public interface IModuleConfig {
        void ConfigModule(String modulePath);
    }

    public enum FileType {
        Doc,
        Htm,
        Html,
        JPG
    }

    public enum AttachmentNameStyle {
        GUID,
        YYYYMMDDhhmmssRRRR
    }
}
namespace SolraDex.ezWeb.Action {
    /// <summary>
    /// A separate FileType with the same members. Framework.GetTempFile takes the SolraDex.ezWeb
    /// one, and the two types do not convert implicitly.
    /// </summary>
    public enum FileType {
        Doc,
        Htm,
        Html,
        JPG
    }
}
