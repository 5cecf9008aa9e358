global using Microsoft.AspNetCore.Mvc;
global using LMS.Domain.Authorization;
global using LMS.Domain.Enums;
