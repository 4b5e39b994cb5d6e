/*
 * Scans a path string left to right and reports it to a visitor as Start, one call per parsed
 * command, then Complete. A command letter picks a PathSyntax that reads its numbers and moves the
 * index on. Numbers with no letter before them repeat the last command, and all other characters
 * are skipped.
 */
using System;
using System.Collections.Generic;
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax;
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;

namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages
{
    /// <summary>
    ///     迷你语言分析器
    /// </summary>
    public static class MiniLanguageParser
    {
        /// <summary>
        /// Both cases of a letter share one stateless parser, so the case reaches the visitor only
        /// through context.Command.
        /// </summary>
        private static readonly Dictionary<char, PathSyntax> PathSyntaxMap = new Dictionary<char, PathSyntax>
        {
                {'F', new FSyntax()}, {'f', new FSyntax()},
                {'M', new MSyntax()}, {'m', new MSyntax()},
                {'L', new LSyntax()}, {'l', new LSyntax()},
                {'H', new HSyntax()}, {'h', new HSyntax()},
                {'V', new VSyntax()}, {'v', new VSyntax()},
                {'C', new CSyntax()}, {'c', new CSyntax()},
                {'Q', new QSyntax()}, {'q', new QSyntax()},
                {'S', new SSyntax()}, {'s', new SSyntax()},
                {'T', new TSyntax()}, {'t', new TSyntax()},
                {'A', new ASyntax()}, {'a', new ASyntax()},
                {'Z', new ZSyntax()}, {'z', new ZSyntax()}
        };

        /// <summary>
        ///     使用指定的访问者解析指定的路径数据
        /// </summary>
        /// <param name="pathData">目标路径数据</param>
        /// <param name="visitor">访问者</param>
        public static void Visit(string pathData, IPathSyntaxVisitor visitor)
        {
            // A null pathData is rejected by the CommandContext constructor instead.
            if (visitor == null)
            {
                throw new ArgumentNullException(nameof(visitor));
            }

            var context = new CommandContext(pathData);
            PathSyntax prevPathSyntax = null;

            visitor.Start(in context);

            var i = 0;

            while (i < pathData.Length)
            {
                var command = pathData[i];
                context.StartIndex = i;
                context.Length = 0;

                if (PathSyntaxMap.TryGetValue(command, out var curPathSyntax))
                {
                    // 移动到下一位
                    ++i;
                    // 同步迷你语言命令指
                    prevPathSyntax = curPathSyntax;
                    // 使用当前语法分析
                    context.Command = command;
                    curPathSyntax.Parse(ref context, ref i, visitor);
                    continue;
                }

                // Example: in "L1 2 3 4", L reads 1 and 2 and the space is skipped. Then '3' lands
                // here, and L parses 3 4 with Command still 'L'.
                if (PathSyntax.IsNumberChar(command))
                {
                    if (prevPathSyntax != null)
                    {
                        // 使用上一个命令分析
                        prevPathSyntax.Parse(ref context, ref i, visitor);
                    }

                    // With no earlier command, or with one such as Z that reads no numbers, the
                    // index has not moved, so one character is stepped over to avoid looping
                    // forever.
                    if (i == context.StartIndex)
                    {
                        // 无法继续分析时跳过当前字符
                        ++i;
                    }

                    continue;
                }

                ++i;
            }

            visitor.Complete();
        }
    }
}
