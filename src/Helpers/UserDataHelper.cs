/*
 * Blocks on the secure-storage read of the UserData JSON; if it is present, the JSON is
 * deserialized, assigned to SD.UserData and returned, otherwise null is returned.
 */
using GardaNor.DAL;
using GardaNor.DAL.Models;
using Newtonsoft.Json;

namespace Gardanor.Mobile.Helpers;
public static class UserDataHelper
{
    public static UserData? Check()
    {
        var userStr = Task.Run(async () => await SecureStorage.Default.GetAsync(nameof(UserData))).Result;
        if (!string.IsNullOrWhiteSpace(userStr))
        {
            var user = JsonConvert.DeserializeObject<UserData>(userStr);
            SD.UserData = user!;
            return user;
        }
        return null;
    }
}
