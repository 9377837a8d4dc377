/*
 * Groups the expressions of a system, optionally with a curly brace, into one box whose bounds
 * cover the brace and every equation. Equations are sorted by Top, so they enumerate top to
 * bottom. Component enumeration yields the brace first and then each equation's components.
 * Neighbor-format enumeration wraps each equation in start and end expression markers, inside
 * start and end system markers carrying the box's Left and Right.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ocr {
    public class SystemBox : Box {
        public readonly List<ExpressionBox> Equations;
        private ConnectedComponentBox _brace;

        /// <summary>
        /// An empty equations set makes Min throw, so at least one equation is required.
        /// </summary>
        public SystemBox(ConnectedComponentBox brace, HashSet<ExpressionBox> equations) : base(Math.Min(brace.Left, equations.Min(x => x.Left)), Math.Min(brace.Top, equations.Min(x => x.Top)),
                                                                                               Math.Max(brace.Right, equations.Max(x => x.Right)),
                                                                                               Math.Max(brace.Bottom, equations.Max(x => x.Bottom))) {
            _brace = brace;
            Equations = equations.ToList();
            Equations.Sort((x, y) => x.Top - y.Top);
        }

        public SystemBox(HashSet<ExpressionBox> equations) : base(equations.Min(x => x.Left), equations.Min(x => x.Top), equations.Max(x => x.Right), equations.Max(x => x.Bottom)) {
            _brace = null;
            Equations = equations.ToList();
            Equations.Sort((x, y) => x.Top - y.Top);
        }

        public ConnectedComponentBox GetCurlyBrace() {
            return _brace;
        }

        public override IEnumerator<ConnectedComponentBox> GetEnumerator() {
            // A brace enumerates only itself as a component, so it leads the sequence; without a
            // brace the sequence starts empty.
            IEnumerable<ConnectedComponentBox> enumerable = _brace ?? Enumerable.Empty<ConnectedComponentBox>();
            foreach(ExpressionBox eq in Equations) {
                enumerable = enumerable.Concat(eq);
            }
            return enumerable.GetEnumerator();
        }

        public override IEnumerable<INeighborFormatItem> EnumerateNeighborFormat() {
            yield return new Marker("startSystem", Left);
            foreach(ExpressionBox eq in Equations) {
                yield return new Marker("startExpression");
                foreach(INeighborFormatItem item in eq.EnumerateNeighborFormat()) {
                    yield return item;
                }
                yield return new Marker("endExpression");
            }
            yield return new Marker("endSystem", Right);
        }
    }
}
