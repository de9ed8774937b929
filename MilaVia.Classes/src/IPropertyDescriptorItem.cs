/*
 * Named item with a read-write Value; its name, description, display name and category are
 * read-only.
 */
namespace MilaVia.Classes
{
    public interface IPropertyDescriptorItem
    {
        string Name { get; }
        object Value { get; set; }

        string Description { get; }


        string DisplayName { get; }
        string Category { get; }
    }
}
