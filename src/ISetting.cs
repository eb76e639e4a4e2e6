/*
 * Lets an option supply its own setting name and value text.
 */
namespace UiCore.Code
{
  public interface ISetting
  {
    string Name();
    string TextValue();
  }
}
