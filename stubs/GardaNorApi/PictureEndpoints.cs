// Stand-in for the Gardanor pictures storage (storage.platform.example): upload and delete, guarded by the
// "ApiKey" header, as src/Services/ImageService.cs calls them. Uploaded images are kept in memory and served
// back at /pictures/{id}.png or .jpg.
using GardaNor.DAL.Models;

namespace GardaNor.Api;

public static class PictureEndpoints
{
    public static void Map(ApiRoutes api)
    {
        api.Post("pictures/UpsertPicture", Guard.ApiKey, UpsertPicture);
        api.Delete("pictures/DeletePicture/{id}", Guard.ApiKey, DeletePicture);
    }

    private static IResult UpsertPicture(Call call)
    {
        var store = call.Store;
        var dto = call.Body<Picture>();
        var user = store.FindUser(dto.UserId);
        if (user == null) return Answer.Fail("Kullanıcı bulunamadı.");
        if (string.IsNullOrWhiteSpace(dto.PictureData)) return Answer.Fail("Fotoğraf verisi boş.");

        var data = dto.PictureData.Trim();
        var comma = data.IndexOf(',');
        if (data.StartsWith("data:", StringComparison.OrdinalIgnoreCase) && comma > 0) data = data[(comma + 1)..];
        byte[] bytes;
        try { bytes = Convert.FromBase64String(data); }
        catch (FormatException) { return Answer.Fail("Fotoğraf verisi okunamadı."); }

        string ext, contentType;
        if (bytes.Length > 3 && bytes[0] == 0xFF && bytes[1] == 0xD8 && bytes[2] == 0xFF) { ext = ".jpg"; contentType = "image/jpeg"; }
        else if (bytes.Length > 8 && bytes[0] == 0x89 && bytes[1] == 0x50 && bytes[2] == 0x4E && bytes[3] == 0x47) { ext = ".png"; contentType = "image/png"; }
        else return Answer.Fail("Desteklenmeyen fotoğraf biçimi (JPEG veya PNG olmalı).");

        Picture? pic = string.IsNullOrWhiteSpace(dto.Id) ? null : store.Pictures.FirstOrDefault(p => p.Id == dto.Id);
        if (pic != null && pic.UserId != user.Id) return Answer.Forbidden();
        if (pic == null)
        {
            if (store.Pictures.Count(p => p.UserId == user.Id) >= ApiStore.MaxPicturesPerUser)
            {
                return Answer.Fail($"En fazla {ApiStore.MaxPicturesPerUser} adet fotoğraf yüklenebilir.");
            }
            pic = new Picture { Id = Guid.NewGuid().ToString(), UserId = user.Id };
            store.Pictures.Add(pic);
        }
        else
        {
            store.Images.TryRemove(pic.PictureUrl ?? "", out _);
        }
        var file = pic.Id + ext;
        store.Images[file] = new StoredImage { Data = bytes, ContentType = contentType };
        pic.PictureUrl = file;
        // New pictures wait for approval (another app's work).
        pic.IsApproved = false;
        return Answer.Ok(Views.Picture(call, pic), "Fotoğraf yüklendi, onay bekliyor.");
    }

    private static IResult DeletePicture(Call call)
    {
        var id = call.Route("id");
        var pic = call.Store.Pictures.FirstOrDefault(p => string.Equals(p.Id, id, StringComparison.OrdinalIgnoreCase));
        if (pic == null) return Answer.Fail("Fotoğraf bulunamadı.");
        call.Store.Pictures.Remove(pic);
        call.Store.Images.TryRemove(pic.PictureUrl ?? "", out _);
        return Answer.Ok(null, "Fotoğraf silindi.");
    }
}
