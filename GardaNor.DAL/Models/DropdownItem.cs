namespace GardaNor.DAL.Models;

public class DropdownItem
{
    public string Text { get; set; }
    public string Value { get; set; }
}
