/*
 * Serves an administration page that shows history records in a jqGrid. Index counts every record
 * and builds the grid model, whose data URL points at List. The grid then calls List with its
 * paging and sort settings and gets one page of rows back as JSON.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Sellerix.Authorization.Web.DAL.Models.Core;
using Sellerix.Authorization.Web.DAL.Repository.Core;
using Sellerix.Authorization.Web.DAL.Repository.NpgsqlEF.Core.DBHelpers;
using Sellerix.Authorization.Web.Rcl.Helpers;
using Sellerix.Authorization.Web.Rcl.Models;
using Sellerix.JqGrid.Rcl.Extensions;
using Sellerix.JqGrid.Rcl.Models.Grid;
using Sellerix.Paginator;
using Sellerix.Storage.Web.JqGrid.Rcl.Helpers;
using Sellerix.Storage.Web.JqGrid.Rcl.Models;

namespace Sellerix.Authorization.Web.Rcl.Controllers
{
    [Area("Administration")]
    [ManageUserControllerAutorize]
    public class HistoryController : CustomAdministrationController
    {
        private readonly IHistoryRepository _historyRepository;
        /// <summary>
        /// Page size handed to the grid model on first render; List pages by the size the grid
        /// sends back in its settings instead.
        /// </summary>
        private const int RowsPerPage = 30;

        public HistoryController(NpgsqlEFContext npgsqlEfContext, UserManager<ApplicationUser> userManager, SignInManager<ApplicationUser> signInManager, LogChanged logChanged, IHistoryRepository historyRepository, IStorageInstanceHelper storageInstanceHelper)
            : base(signInManager, npgsqlEfContext, userManager, logChanged, storageInstanceHelper)
        {
            _historyRepository = historyRepository;
        }

        public async Task<ActionResult> Index(int? page, CancellationToken cancellationToken)
        {
            // The total count lets the grid model size its pager before any rows are fetched.
            var rowsCount = await _historyRepository.CountAsync(cancellationToken);

            return View(new JqWebGridModel<HistoryJqModel>(_storageInstanceHelper, "jqGridUser", Url.Action("List"),
                page, rowsCount, RowsPerPage));
        }

        public JsonResult List(GridSettings grid)
        {
            // The user is included so each HistoryJqModel can read it. No tracking is needed
            // because rows are only read. "id" descending is passed to GridQuery along with the
            // grid's own settings.
            var query = _historyRepository.Query()
                .Include(x => x.ApplicationUser)
                .AsNoTracking()
                .GridQuery(grid, "id", ListSortDirection.Descending);
            // Slices by the grid's page size and page number, then converts each entity on that
            // page into a HistoryJqModel.
            var result = query.Paginate(grid.RowsPerPage, grid.Page, x=>new HistoryJqModel(x));
            return this.JqGridJsonResult(result);
        }
    }
}
