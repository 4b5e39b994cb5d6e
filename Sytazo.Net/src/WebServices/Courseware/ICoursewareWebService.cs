/*
 * Internal courseware service that also inherits IWebService's registration of request and
 * response filters. Its calls cover paged listing, create, push, checkout, pull, resolve, delete
 * and rename, and each returns a response object asynchronously.
 */
namespace Sytazo.Net.WebServices.Courseware;

internal interface ICoursewareWebService : IWebService
{
    Task<GetListCoursewareHttpResponse> GetListAsync(int index, int pageSize);

    Task<CreateCoursewareHttpResponse> CreateAsync(CoursewarePackage coursewarePackage);

    Task<PushCoursewareHttpResponse> PushAsync(string coursewareId, long version, CoursewarePackage coursewarePackage);

    /// <summary>
    /// Checkout and Pull both take a local path, a progress reporter and a cancellation token.
    /// </summary>
    Task<CoursewareHttpResponse> CheckoutAsync(string coursewareId, string path, IProgress<CheckoutProgress> progress, CancellationToken cancellationToken);

    Task<PullCoursewareHttpResponse> PullAsync(string coursewareId, string path, IProgress<PullProgress> progress, CancellationToken cancellationToken);

    Task<ResolveCoursewareHttpResponse> ResolveAsync(string coursewareId, long version);

    Task<CoursewareHttpResponse> DeleteAsync(string coursewareId);

    Task<CoursewareHttpResponse> UpdateNameAsync(string coursewareId, string newName);
}
