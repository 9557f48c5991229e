/*
 * Contract with parameterless Start and Stop methods, neither returning anything.
 */
namespace Gardanor.Mobile.Services.IServices;
public interface IForegroundServiceManager
{
    void Start();
    void Stop();
}
