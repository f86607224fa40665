namespace Melreza.Core.Service.Validation.Interface
{
    /// <summary>
    /// Movement declarations use the shared rules; the date checks are added by overriding them.
    /// </summary>
    public interface IMovementNotificationValidatorService : INotificationValidatorService
    {
    }
}
