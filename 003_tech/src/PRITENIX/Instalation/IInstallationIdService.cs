/*
 * Interface with three getter methods for the installation, active and next GUIDs.
 */
using System;

namespace PRITENIX.Instalation
{
    public interface IInstallationIdService
    {
        Guid GetInstallationId();
        Guid GetActiveId();
        Guid GetNextId();
    }
}
