// Education entities (mapped only while RenraTiaEducationFeature.Enabled is on).
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace RenraTia.Education;

public class Student : Entity<Guid>
{
    public Guid? DepartmentId { get; set; }
}

public class Guardian : Entity<Guid>
{
    /// <summary>
    /// Both are nullable, so a guardian row can be stored before a bind code or user is set.
    /// </summary>
    public string? BindCode { get; set; }
    public Guid? UserId { get; set; }
}

/// <summary>
/// Course, like Term, ScheduleRule and several types below, declares nothing but its Guid key.
/// </summary>
public class Course : Entity<Guid>;

public class CourseClass : Entity<Guid>
{
    public Guid? DepartmentId { get; set; }
    /// <summary>
    /// DepartmentId and TermId are nullable, so a class can exist without either link.
    /// </summary>
    public Guid? TermId { get; set; }
}

public class ClassEnrollment : Entity<Guid>
{
    public Guid? OrderId { get; set; }
}

public class Term : Entity<Guid>;

public class ScheduleRule : Entity<Guid>;

public class Lesson : Entity<Guid>
{
    public bool IsMakeup { get; set; }
}

/// <summary>
/// The only education type here with full auditing and IMultiTenant: rows are soft-deleted and
/// filtered by tenant, and Date is a DateOnly, so a holiday has no time or time-zone part.
/// </summary>
public class EducationHoliday : FullAuditedEntity<Guid>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    public DateOnly Date { get; set; }
}

public class AttendanceRecord : Entity<Guid>;

public class ConsumptionLog : Entity<Guid>;

public class LessonReview : Entity<Guid>;

public class StudentLeave : Entity<Guid>
{
    /// <summary>
    /// Two plain counters; nothing here keeps CurrentStepIndex within TotalSteps.
    /// </summary>
    public int CurrentStepIndex { get; set; }
    public int TotalSteps { get; set; }
}

public class ConsumptionAdjustRequest : Entity<Guid>;

public class LeaveApprovalStep : Entity<Guid>;

public class TeacherPayRate : Entity<Guid>
{
    public string? InstructorTitle { get; set; }
}

public class Instructor : Entity<Guid>;

public class EnrollmentOrder : Entity<Guid>;

public class EnrollmentOrderItem : Entity<Guid>;

public class EnrollmentPayment : Entity<Guid>;

public class EnrollmentRefund : Entity<Guid>;

public class EnrollmentDailyClosing : Entity<Guid>;
