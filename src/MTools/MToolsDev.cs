// EnterCodePanel.cs imports MTools.Dev but uses nothing from it.
namespace MTools.Dev
{
}
