// Registers the hand-kept compiled views, so MVC finds them at their view paths.
using Microsoft.AspNetCore.Razor.Hosting;

[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Areas_Admin_Views_Salary_Slip), "mvc.1.0.view", "/Areas/Admin/Views/Salary/Slip.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Areas_Admin_Views_Timetable_Index), "mvc.1.0.view", "/Areas/Admin/Views/Timetable/Index.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Areas_Student_Views_Portal_LiveClasses), "mvc.1.0.view", "/Areas/Student/Views/Portal/LiveClasses.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Areas_Admin_Views_Exams_Marks), "mvc.1.0.view", "/Areas/Admin/Views/Exams/Marks.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Areas_Student_Views_Portal_NotLinked), "mvc.1.0.view", "/Areas/Student/Views/Portal/NotLinked.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Areas_Admin_Views_Fees_Print), "mvc.1.0.view", "/Areas/Admin/Views/Fees/Print.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Areas_Admin_Views_Fees_Receipt), "mvc.1.0.view", "/Areas/Admin/Views/Fees/Receipt.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Areas_Admin_Views_Attendance_Scan), "mvc.1.0.view", "/Areas/Admin/Views/Attendance/Scan.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Areas_Admin_Views_Reports_StudentReportCard), "mvc.1.0.view", "/Areas/Admin/Views/Reports/StudentReportCard.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Shared_LiveRoomPage), "mvc.1.0.view", "/Views/Shared/LiveRoomPage.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Shared__AttendanceSheet), "mvc.1.0.view", "/Views/Shared/_AttendanceSheet.cshtml")]
