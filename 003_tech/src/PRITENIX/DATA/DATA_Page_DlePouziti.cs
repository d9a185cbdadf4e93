using Syncfusion.Blazor.Grids;
using PRITENIX.DATA;

namespace PRITENIX.DATA
{
}
