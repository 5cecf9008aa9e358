namespace LMS.Web.Authorization;

/// <summary>Permission names used in attributes in the web layer; the same values as <see cref="Permissions"/>.</summary>
public static class PermissionCatalog
{
    public const string AiAssistantView = Permissions.AiAssistant.View;
    public const string AiAssistantManage = Permissions.AiAssistant.Manage;
}
