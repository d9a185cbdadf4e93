/*
 * Interface holding three settable GUIDs: an installation id plus an active and a next id.
 */
using System;
using System.Web;

namespace PRITENIX.Instalation
{
    public interface IInstalationDataService
    {
        Guid InstallationId { get; set; }
        Guid ActiveGuid { get; set; }
        Guid NextGuid { get; set; }
    }
}
