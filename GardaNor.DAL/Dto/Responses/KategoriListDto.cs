using GardaNor.DAL.Models;

namespace GardaNor.DAL.Dto.Responses;

public class KategoriListDto
{
    public List<Kategori> UyeKategoriList { get; set; } = new List<Kategori>();
    public List<Kategori> NonUyeKategoriList { get; set; } = new List<Kategori>();
}
