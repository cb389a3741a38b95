/*
 * Lists, creates, updates and bulk-syncs schedule tasks on the V1.0 tasks endpoint. Only the paged
 * list uses ProjectIdParam. The create, update and sync calls each wrap their input and the
 * project id in a request body object and serialize it. They then send a POST, a PATCH to
 * tasks/{id}, or a PATCH to tasks/sync respectively. Each method returns the inherited
 * ToResponseAsync task, typed to the model it expects.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Auth;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Models;
using Veldalin.Api.Services;
using Veldalin.Api.Extensions;
using Veldalin.Api.Wrappers;

namespace Veldalin.Api.Managers
{
	public class ScheduleTasks : BaseManager, IScheduleTasks
	{
		public ScheduleTasks(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
			: base(config, service, converter, auth) { }

		public Task<IVeldalinResponse<IList<ScheduleTask>>> ListScheduleTasksAsync(
			long projectId,
			int? pageNumber,
			int? pageSize,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			IVeldalinRequest request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "tasks")
				.Method(RequestMethod.Get)
				.ProjectIdParam(projectId)
				.PagingParams(pageNumber, pageSize);

			return ToResponseAsync<IList<ScheduleTask>>(request, cancellationToken);
		}

		public Task<IVeldalinResponse<ScheduleTask>> CreateScheduleTaskAsync(
			long projectId,
			ScheduleTaskBody scheduleTask,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			ScheduleTaskRequestBody body = new ScheduleTaskRequestBody
			{
				ProjectId = projectId,
				Task = scheduleTask
			};

			IVeldalinRequest request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "tasks")
				.Method(RequestMethod.Post)
				.Payload(Converter.Serialize(body));

			return ToResponseAsync<ScheduleTask>(request, cancellationToken);
		}

		public Task<IVeldalinResponse<ScheduleTask>> UpdateProjectScheduleTaskAsync(
			long projectId,
			long scheduleTaskId,
			ScheduleTaskBody scheduleTask,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			// Built the same way as in CreateScheduleTaskAsync. What makes this an update is the
			// task id in the path and the PATCH method, not the body.
			ScheduleTaskRequestBody body = new ScheduleTaskRequestBody
			{
				ProjectId = projectId,
				Task = scheduleTask
			};

			IVeldalinRequest request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"tasks/{scheduleTaskId}")
				.Method(RequestMethod.Patch)
				.Payload(Converter.Serialize(body));

			return ToResponseAsync<ScheduleTask>(request, cancellationToken);
		}

		public Task<IVeldalinResponse<ScheduleTaskSyncResponse>> SyncProjectScheduleTaskAsync(
			long projectId,
			IList<ScheduleTaskSyncBody> scheduleTasks,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			// The whole list goes into one request body as Tasks, so a sync is a single PATCH
			// whatever the list size. An empty or null list is passed on as given.
			ScheduleTaskSyncRequestBody body = new ScheduleTaskSyncRequestBody
			{
				ProjectId = projectId,
				Tasks = scheduleTasks
			};

			IVeldalinRequest request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "tasks/sync")
				.Method(RequestMethod.Patch)
				.Payload(Converter.Serialize(body));

			// Unlike the other calls, the result is typed as a ScheduleTaskSyncResponse rather
			// than a task model.
			return ToResponseAsync<ScheduleTaskSyncResponse>(request, cancellationToken);
		}
	}
}
