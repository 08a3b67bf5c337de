using System.ComponentModel;

namespace Privobex.Web.HttpArgs;

public static class HttpArgumentProvider
{
    /// <summary>
    /// Sets the handler's public settable properties from the query string and form values of the
    /// same name; a value that does not convert leaves the property as it was.
    /// </summary>
    public static void InitializeArguments(object handler, AhHttpContext context)
    {
        foreach (var property in handler.GetType().GetProperties().Where(p => p.CanWrite && p.SetMethod!.IsPublic && p.GetIndexParameters().Length == 0))
        {
            var text = context.Request[property.Name];
            if (text == null)
                continue;

            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            try
            {
                if (text.Length == 0 && type != typeof(string))
                {
                    if (type != property.PropertyType)
                        property.SetValue(handler, null);
                }
                else if (type.IsEnum)
                {
                    if (Enum.TryParse(type, text, true, out var value) && Enum.IsDefined(type, value))
                        property.SetValue(handler, value);
                }
                else
                {
                    property.SetValue(handler, TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text));
                }
            }
            catch (Exception ex) when (ex is FormatException or NotSupportedException or ArgumentException)
            {
            }
        }
    }
}
