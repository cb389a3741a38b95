using Autodesk.Navisworks.Api;
using System.Collections.Generic;
using System.Linq;

namespace Veldalin.Plugins.Navisworks.ClashManager
{
    /// <summary>
    /// Comment bodies are matched by exact, case-sensitive string equality.
    /// </summary>
    public static class CommentUtils
    {
        /// <summary>
        ///     Add a new comment, always with a current timestamp. Any previous comments with the same body content are removed.
        ///     Autodesk keeps too many comments when there are automated updates to clashes, making it hard to read comments.
        ///     Like if previously a clash was run, now the back end sets it to active, and then later reviewed.
        /// </summary>
        public static void AddOrUpdateTimestampOfComment(this CommentCollection comments, string commentBody, string author)
        {
            // Clears the collection of comments with same body content
            RemoveMatchingComments(comments, commentBody);
            // The new comment goes last, so a repeated body moves to the end with a fresh
            // timestamp.
            comments.Add(new Comment(commentBody, CommentStatus.New, author));
        }

        private static void RemoveMatchingComments(this CommentCollection comments, string bodyToMatch)
        {
            var indices = new List<int>();

            for (int i = 0; i < comments.Count; i++)
            {
                if(comments[i].Body == bodyToMatch)
                    indices.Add(i);
            }

            // Removes from the highest index down so earlier removals do not shift the indices
            // still to be removed.
            foreach (var index in indices.OrderByDescending(i => i))
            {
                comments.RemoveAt(index);
            }
        }
    }
}
