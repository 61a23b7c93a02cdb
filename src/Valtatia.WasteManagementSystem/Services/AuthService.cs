/*
 * Logs users in and issues their access tokens. LoginAsync loads the user and permissions by exact
 * username. It returns null for an unknown or inactive user or a wrong password. Otherwise it
 * returns a JWT signed with HMAC-SHA512, carrying name, id and one "Permissions" claim per
 * permission, and valid for one day. The static helpers wrap ASP.NET Core Identity's
 * PasswordHasher for hashing and checking passwords.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.Tokens;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Valtatia.WasteManagementSystem.Contracts.v1.Request;
using Valtatia.WasteManagementSystem.Contracts.v1.DataTypes;
using Valtatia.WasteManagementSystem.Domain;
using System.Security.Claims;

namespace Valtatia.WasteManagementSystem.Services
{
    public class AuthService : IAuthService
    {
        private WasteManagementSystemContext _context;
        private IConfiguration _config;

        public AuthService(WasteManagementSystemContext context, IConfiguration configuration)
        {
            _context = context;
            _config = configuration;
        }

		public async Task<string?> LoginAsync(LoginRequest request)
        {
			// Permissions are loaded eagerly so that CreateToken can enumerate them without
			// another query.
			var user = await _context.ApplicationUsers.Include(u => u.ApplicationUserPermissions).FirstOrDefaultAsync(u => u.Username == request.Username);  

            // All three failures return the same null, so the caller cannot tell which one
            // occurred.
            if (user is null || !user.Active) return null;

			if (!VerifyPassword(user, request.Password)) return null;

			return CreateToken(user);
        }

        private string CreateToken(ApplicationUser user)
        {
            List<Claim> claims = new()
            {
                new Claim(ClaimTypes.Name, user.Username),
                new Claim(ClaimTypes.NameIdentifier, user.Id.ToString())
            };

			// Each PermissionId is cast to PermissionsEnum and its name becomes the claim value;
			// an id with no enum member becomes its digits instead.
			user.ApplicationUserPermissions.ForEach(p => claims.Add(new Claim("Permissions", ((PermissionsEnum)p.PermissionId).ToString())));

			// The signing key is the UTF-8 bytes of the configured string, and the same key must
			// be used wherever these tokens are validated.
			var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_config.GetValue<string>("JwtSettings:Token")!));
            var credentials = new SigningCredentials(key, SecurityAlgorithms.HmacSha512);

            var issuer = _config.GetValue<string>("JwtSettings:Issuer");
            var audience = _config.GetValue<string>("JwtSettings:Audience");
            var expiryDays = 1.0;

            // The expiry is taken from UtcNow, one day after issue.
            var token = new JwtSecurityToken(issuer, audience, claims, expires: DateTime.UtcNow.AddDays(expiryDays),
                signingCredentials: credentials);

            return new JwtSecurityTokenHandler().WriteToken(token);
        }

        public static string HashPassword(ApplicationUser user, string password)
        {
            // The hash is made for a CreateApplicationUserRequest, yet VerifyPassword checks it as
            // ApplicationUser. This works because PasswordHasher's default implementation ignores
            // the user object.
            return HashPassword(new CreateApplicationUserRequest() { Username = user.Username, Password = password });
        }

        public static string HashPassword(CreateApplicationUserRequest request)
        {
			return new PasswordHasher<CreateApplicationUserRequest>().HashPassword(request, request.Password);
		}

        /// <summary>
        /// Checks a plain password, as supplied at login, against user.HashedPassword.
        /// </summary>
        public static bool VerifyPassword(ApplicationUser user, string password)
        {
			var hasher = new PasswordHasher<ApplicationUser>();
			// SuccessRehashNeeded counts as a match, because only Failed is rejected.
			return hasher.VerifyHashedPassword(user, user.HashedPassword, password) != PasswordVerificationResult.Failed;
		}
    }

}
