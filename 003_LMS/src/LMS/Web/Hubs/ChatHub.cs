using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;

namespace LMS.Web.Hubs;

/// <summary>
/// Realtime chat. Every user joins their personal group, named after their user identifier, on connect.
/// </summary>
[Authorize]
public class ChatHub : Hub
{
    public override async Task OnConnectedAsync()
    {
        // Users without an identifier join no personal group and cannot be reached by
        // user-targeted messages.
        var name = Context.UserIdentifier;
        if (name != null)
            await Groups.AddToGroupAsync(Context.ConnectionId, name);

        await base.OnConnectedAsync();
    }
}
