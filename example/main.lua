-- The game's script: kit is the UIQGameKit that the start hands over.
function LiveBroadcastStatusChanged(status)
    print("LiveBroadcastStatusChanged", status)
end

function LiveBroadcastComments(comments)
    for i, c in ipairs(comments) do
        print("LiveBroadcastComments", i, c.type, c.nick, c.content, c.timestamp)
    end
end

print("SetupSDK", kit:SetupSDK("qq", "g1", "w1", "a1", "o1", "t1", true))
print("IsLiveBroadcastSupported", kit:IsLiveBroadcastSupported())
print("IsSupportCamera", kit:IsSupportCamera(), "ShowCamera", kit:ShowCamera())
print("GetLiveBroadcastStatus", kit:GetLiveBroadcastStatus())
kit:StopLiveBroadcast()
print("nullobj call:", pcall(UIQGameKit.Reset, nil))
