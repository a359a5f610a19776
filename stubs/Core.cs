// Stand-in for the accounting application's API (VALNEVIK.Huxley.*), which no registry serves:
// only the members that src/ and the host stand-in use.
namespace VALNEVIK.Huxley.API.Core
{
    public interface IDomainObject
    {
    }

    public interface IAggregateRoot : IDomainObject
    {
    }

    public interface IDataSession
    {
    }

    /// <summary>
    /// The host program, which hands out the services that work on a company file.
    /// </summary>
    public interface IApplication
    {
        T CreateService<T>(ICompanyFile companyFile);
    }

    public interface ICompanyFile
    {
        /// <summary>
        /// Callers cast it to ISAPIBRVPolicy.
        /// </summary>
        object BRVPolicy { get; }

        IApplication Application { get; }
    }

    public interface IIntCompanyFile : ICompanyFile
    {
    }
}

namespace VALNEVIK.Huxley.Services.Core
{
    using VALNEVIK.Huxley.API.Core;

    public abstract class Service
    {
        protected Service(ICompanyFile companyFile)
        {
            CompanyFile = companyFile;
        }

        protected ICompanyFile CompanyFile { get; private set; }
    }
}
