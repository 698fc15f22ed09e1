/*
 * Builds the server report for a stored form in one of three shapes. Each public method creates
 * the concrete report, runs it through Fill for the fields every report shares, then adds its own
 * fields, using MapIssues for issue lists. Fill returns the same object typed as given, so callers
 * can still set Title, Items or Issues. Items and issues come only from the form's in-memory
 * lists, which are [Ignore] and not stored by SQLite.
 */
namespace ObviLio.Operational_Data {
    using System.Collections.Generic;
    using System.Linq;
    using ObviLio.Data;

    #region Mapper
    /// <summary>
    /// Turns a stored form into the report the server takes.
    /// </summary>
    public static class Mapper {
        public static IReport MapReportOdometer(PreUseCheckUserForm form) {
            return Fill(new ReportOdometer(), form);
        }

        /// <summary>
        /// The defect is the form's first item: its title, reference and issues.
        /// </summary>
        public static IReport MapReportDefect(PreUseCheckUserForm form) {
            // Fill does not copy TimeTaken, so it is set here and kept.
            var report = Fill(new ReportDefect { TimeTaken = form.TimeTaken }, form);
            // With no first item the block is skipped, leaving Title null and Issues empty.
            var item = form.UserFormItems?.FirstOrDefault();
            if (item != null) {
                report.Title = item.Title;
                report.ReferenceId = item.References?.FirstOrDefault()?.ReferenceId;
                report.Issues = MapIssues(item.Issues);
            }
            return report;
        }

        /// <summary>
        /// An item with no answer is sent as N/A.
        /// </summary>
        public static IReport MapReportCheck(PreUseCheckUserForm form) {
            var report = Fill(new ReportCheck {
                TemplateFormId = form.TemplateFormId,
                Title = form.Title,
                CheckStartTime = form.CheckStartTime,
                TimeTaken = form.TimeTaken,
                DoubleSignature = form.DoubleSignature,
                SecondSignature = form.SecondSignature,
                SecondSignatureName = form.SecondSignatureName,
                SaveSecondSignature = form.SaveSecondSignature,
            }, form);
            // A null list is read as empty, giving a report with no items.
            foreach (var item in form.UserFormItems ?? new List<PreUseCheckUserFormItem>()) {
                // ItemId is the question's server id; a null Answer is sent as NA, while 0 or 1
                // pass through unchanged.
                report.Items.Add(new ReportItem {
                    ItemId = item.UserFormItemId,
                    Title = item.Title,
                    Order = item.order,
                    Type = item.Type,
                    IsMandatory = item.IsMandatory,
                    Sequence = item.Sequence,
                    Status = item.Status,
                    LastModifiedDate = item.LastModifiedDate,
                    Answer = (AnswerType)(item.Answer ?? (int)AnswerType.NA),
                    Issues = MapIssues(item.Issues),
                });
            }
            return report;
        }

        static T Fill<T>(T report, PreUseCheckUserForm form) where T : Report {
            report.UserId = form.UserID;
            // Only UserName and SiteID turn null into an empty string; other strings are copied
            // with nulls kept.
            report.UserName = form.UserName ?? "";
            report.SiteID = form.SiteID ?? "";
            report.TimeStamp = form.TimeStamp;
            report.ReportDate = form.ReportDate;
            report.Type = form.Type;
            report.Reg = form.Reg;
            report.Latitude = form.Latitude;
            report.Longitude = form.Longitude;
            report.Signature = form.Signature;
            report.SaveSignature = form.SavedSignature;
            report.DisplayName = form.DisplayName;
            report.AutoLoginID = form.AutoLoginID;
            report.Status = form.Status;
            report.OdometerReading = form.OdometerReading;
            report.Unit = form.Unit;
            report.IsRoadWorthy = form.IsRoadWorthy;
            return report;
        }

        /// <summary>
        /// Null issues are skipped, so [a, null, b] yields two report issues with only Description,
        /// Photo and SafetyRelated copied.
        /// </summary>
        static List<ReportIssue> MapIssues(List<PreUseCheckUserFormItemIssue> issues) {
            return (issues ?? new List<PreUseCheckUserFormItemIssue>()).Where(i => i != null)
                .Select(i => new ReportIssue { Description = i.Description, Photo = i.Photo, SafetyRelated = i.SafetyRelated }).ToList();
        }
    }
    #endregion
}
