namespace Velledex.InPlant.Services.IPS.EnrollmentService.Interface
{
    /// <summary>
    /// The IPS enrollment service: enrolled platforms and their enrollment data.
    /// </summary>
    public interface IEnrollmentService : IEnrolledPlatforms, IEnrollmentResolver
    {
    }
}
