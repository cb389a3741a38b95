/*
 * Wraps four punch item calls against the V1.0 API: two paged GET lists, a POST that creates an
 * item from import data, and a POST that adds a comment to one item. Each method builds a fresh
 * fluent request from Config.VeldalinApiUri and scopes it to the project with ProjectIdParam. It
 * then returns the inherited ToResponseAsync task, typed to the expected model. No state is shared
 * between calls beyond the injected dependencies.
 */
using System;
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
	public class PunchItems : BaseManager, IPunchItems
	{
		public PunchItems(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
			: base(config, service, converter, auth) { }

		public Task<IVeldalinResponse<IList<PunchItem>>> ListAsync(
			long projectId,
			int? pageNumber,
			int? pageSize,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			IVeldalinRequest request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "punch_items")
				.Method(RequestMethod.Get)
				.ProjectIdParam(projectId)
				.PagingParams(pageNumber, pageSize);

			return ToResponseAsync<IList<PunchItem>>(request, cancellationToken);
		}

		public Task<IVeldalinResponse<IList<PunchUserPickerOptions>>> ListPickerOptionsAsync(
			long projectId,
			int? pageNumber,
			int? pageSize,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			// Uses the same paging and project scoping as ListAsync, but the path points at the
			// user picker options under punch_items, and the result is typed as
			// PunchUserPickerOptions.
			IVeldalinRequest request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "punch_items/user_picker_options")
				.Method(RequestMethod.Get)
				.ProjectIdParam(projectId)
				.PagingParams(pageNumber, pageSize);

			return ToResponseAsync<IList<PunchUserPickerOptions>>(request, cancellationToken);
		}

		public Task<IVeldalinResponse<PunchItem>> CreateFromImportAsync(
			long projectId,
			PunchItemCreateBody punchItem,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			// The body is wrapped in an anonymous object, so the serialized payload nests the item
			// under a punch_item property instead of sending its fields at the top level.
			IVeldalinRequest request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "punch_items/create_from_import")
				.Method(RequestMethod.Post)
				.ProjectIdParam(projectId)
				.Payload(Converter.Serialize(new { punch_item = punchItem }));

			return ToResponseAsync<PunchItem>(request, cancellationToken);
		}

		public Task<IVeldalinResponse<PunchItemComment>> CreatePunchItemCommentAsync(
			long projectId,
			long punchItemId,
			PunchItemCommentCreateBody body,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			// The punch item id goes into the path, while the project id still travels through
			// ProjectIdParam. The comment body is serialized as is, with no wrapping property.
			IVeldalinRequest request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"punch_items/{punchItemId}/comments")
				.Method(RequestMethod.Post)
				.ProjectIdParam(projectId)
				.Payload(Converter.Serialize(body));

			return ToResponseAsync<PunchItemComment>(request, cancellationToken);
		}
	}
}
