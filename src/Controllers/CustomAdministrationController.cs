/*
 * A base controller for administration pages, plus an authorization attribute that admits only
 * users in the Administrator role seeded at startup.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Sellerix.Authorization.Web.DAL.Models.Core;
using Sellerix.Authorization.Web.DAL.Repository.NpgsqlEF.Core.DBHelpers;
using Sellerix.Authorization.Web.Rcl.Helpers;
using Sellerix.Storage.Web.JqGrid.Rcl.Helpers;

namespace Sellerix.Authorization.Web.Rcl.Controllers
{
    public abstract class CustomAdministrationController(SignInManager<ApplicationUser> signInManager, NpgsqlEFContext npgsqlEfContext, UserManager<ApplicationUser> userManager, LogChanged logChanged, IStorageInstanceHelper storageInstanceHelper) : Controller
    {
        /// <summary>
        /// Protected, so derived controllers reach the storage helper through this field.
        /// </summary>
        protected readonly IStorageInstanceHelper _storageInstanceHelper = storageInstanceHelper;
    }

    public class ManageUserControllerAutorize : AuthorizeAttribute
    {
        /// <summary>
        /// The role name must match the one Program creates, or no user passes.
        /// </summary>
        public ManageUserControllerAutorize() => Roles = "Administrator";
    }
}
